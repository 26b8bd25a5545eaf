/*
 * Holds one string key with its English and French texts as public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public struct StringConfig
{
    public string Key;
    public string EnglishString;
    public string FrenchString;
}
