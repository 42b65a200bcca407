/*
 * Small saved values kept straight in PlayerPrefs: the tutorial state, level completion, owned
 * guns and upgrade tiers, and the cached avatar picture (Base64 PNG). The flag on the setters
 * chooses between saving now and marking for a server save; there is no server, so both save
 * locally at once.
 */
using System;
using UnityEngine;

public static class SimpleSerial
{
    /// <summary>
    /// The saved int for inKey, or inDefault.
    /// </summary>
    public static int GetInt(string inKey, int inDefault)
    {
        return PlayerPrefs.GetInt(inKey, inDefault);
    }

    /// <summary>
    /// Saves inValue under inKey (saveNow: now, or marked for a server; both save locally).
    /// </summary>
    public static void SetInt(string inKey, int inValue, bool saveNow)
    {
        PlayerPrefs.SetInt(inKey, inValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The saved bool for inKey, or inDefault.
    /// </summary>
    public static bool GetBool(string inKey, bool inDefault)
    {
        return PlayerPrefs.GetInt(inKey, inDefault ? 1 : 0) != 0;
    }

    /// <summary>
    /// Saves inValue under inKey (saveNow: now, or marked for a server; both save locally).
    /// </summary>
    public static void SetBool(string inKey, bool inValue, bool saveNow)
    {
        SetInt(inKey, inValue ? 1 : 0, saveNow);
    }

    /// <summary>
    /// inTexture as a Base64 PNG string.
    /// </summary>
    public static string EncryptTexture2D(Texture2D inTexture)
    {
        return Convert.ToBase64String(inTexture.EncodeToPNG());
    }

    /// <summary>
    /// The texture in a string made by EncryptTexture2D, or null if it does not hold a PNG.
    /// </summary>
    public static Texture2D DecryptTexture2D(string inString)
    {
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(inString);
        }
        catch (FormatException)
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes))
        {
            return null;
        }
        return texture;
    }
}
