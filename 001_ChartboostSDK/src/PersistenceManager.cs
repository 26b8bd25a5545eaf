/*
 * Reads each player setting straight from PlayerPrefs on every get, keeping no cached copy, and
 * every setter calls PlayerPrefs.Save at once; a missing key gives full volume, both toggles on
 * and English.
 */
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs.
/// </summary>
public class PersistenceManager : AutoSingleton<PersistenceManager>
{
    public float SoundsVolume
    {
        get { return PlayerPrefs.GetFloat("SoundsVolume", 1f); }
        set { PlayerPrefs.SetFloat("SoundsVolume", value); PlayerPrefs.Save(); }
    }

    public float MusicVolume
    {
        get { return PlayerPrefs.GetFloat("MusicVolume", 1f); }
        set { PlayerPrefs.SetFloat("MusicVolume", value); PlayerPrefs.Save(); }
    }

    public bool UseNotifications
    {
        // Stored as 1 or 0; a missing key reads as on, and any stored value other than 1 reads as
        // off.
        get { return PlayerPrefs.GetInt("UseNotifications", 1) == 1; }
        set { PlayerPrefs.SetInt("UseNotifications", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool GhostEnabled
    {
        get { return PlayerPrefs.GetInt("GhostEnabled", 1) == 1; }
        set { PlayerPrefs.SetInt("GhostEnabled", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public Language Language
    {
        get { return (Language)PlayerPrefs.GetInt("Language", (int)Language.english); }
        set { PlayerPrefs.SetInt("Language", (int)value); PlayerPrefs.Save(); }
    }
}
