/*
 * Reads which add-on categories carry over, and whether the color does, from a JSON table's addons
 * array and color flag. Entries whose parsed category is invalid are skipped. A null table gives
 * Invalid: an empty list with TransmitColor false.
 */
using System.Collections;
using System.Collections.Generic;

public struct TransmittedCharacteristics
{
    public List<AddOnCategory> TransmittedAddOns;
    public bool TransmitColor;

    /// <summary>
    /// TransmitColor is left at its default of false here.
    /// </summary>
    public static TransmittedCharacteristics Invalid = new TransmittedCharacteristics()
    {
        TransmittedAddOns = new List<AddOnCategory>()
    };

    public static TransmittedCharacteristics FromJson(Hashtable ht)
    {
        if (ht != null)
        {
            List<AddOnCategory> transmittedAddOns = new List<AddOnCategory>();

            ArrayList addonsArray = JsonUtil.ExtractArrayList(ht, "addons", new ArrayList(), false);
            foreach (object item in addonsArray)
            {
                AddOnCategory category = EnumUtil.Parse(item as string, AddOnCategory.invalid);
                if (category != AddOnCategory.invalid)
                {
                    transmittedAddOns.Add(category);
                }
            }

            return new TransmittedCharacteristics()
            {
                TransmittedAddOns = transmittedAddOns,
                TransmitColor = JsonUtil.ExtractBool(ht, "color", false, false)
            };
        }

        return Invalid;
    }
}
