/*
 * Credits section kinds, with invalid at 4, plus a struct pairing a section kind with English and
 * French text.
 */
using UnityEngine;

public enum CreditsSectionType
{
    title,
    text,
    emptyLine,
    url,
    invalid,
}

public struct CreditsConfig
{
    public CreditsSectionType SectionType;
    public string EnglishString;
    public string FrenchString;
}
