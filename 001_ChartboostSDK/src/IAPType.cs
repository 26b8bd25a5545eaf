public enum IAPType
{
    gold,
    buck,
    gasCapUpgrade,
    specialOffer, // WARNING:  This is used for deciding reward granted so i t can be any reward treated as special offer.  they valused defined in keyvalue table.

    /// <summary>
    /// invalid follows specialOffer, so its value is four.
    /// </summary>
    invalid,
};
