/*
 * Holds small shared pieces: the language, quality and build-target enums, the current language
 * (English by default), string helpers, the device name, URL opening, and texts looked up by key
 * from a JSON resource. That resource is loaded on the first lookup and kept for the rest of the
 * run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Boomlagoon.JSON;

public enum Language
{
    English,
    Russian
}

public enum Quality
{
    Fastest,
    Fast,
    Simple,
    Good,
    Beautiful,
    Fantastic
}

public enum BuildTargetGroup
{
    AndroidPlayStore,
    AndroidPlayStoreLegacy
}

public static class LanguageConfig
{
    public static Language CurrentLanguage = Language.English;
}

/// <summary>
/// Setup of the player's pet.
/// </summary>
public class SetupPet
{
}

public static class Utils
{
    /// <summary>
    /// Puts ';' only between values, never before the first. With an empty builder, "a" then "b"
    /// gives "a;b".
    /// </summary>
    public static void AppendSemicolon(StringBuilder s, string value)
    {
        if (s.Length > 0)
            s.Append(';');
        s.Append(value);
    }

    /// <summary>
    /// Turns \uXXXX escapes back into their characters.
    /// </summary>
    public static string DecodeEncodedNonAsciiCharacters(string value)
    {
        return Regex.Replace(value, @"\\u(?<Value>[a-fA-F0-9]{4})", m => ((char)Convert.ToInt32(m.Groups["Value"].Value, 16)).ToString());
    }

    public static string LimitLength(this string value, int maxLength)
    {
        // Strings no longer than maxLength come back unchanged. Longer ones keep their first
        // maxLength characters.
        return value.Length > maxLength ? value.Substring(0, maxLength) : value;
    }

    public static string GetDeviceName()
    {
        return SystemInfo.deviceModel;
    }

    public static void OpenUrl(string url, int width, int height, bool inPopup)
    {
        // Width, height and inPopup are ignored: the URL is always opened through
        // Application.OpenURL.
        Application.OpenURL(url);
    }
}

/// <summary>
/// Texts by key, in English, from Resources/Localization.
/// </summary>
public static class Localization
{
    private static Dictionary<string, string> texts;

    public static string Get(string key)
    {
        // The resource is parsed once, on the first call. Each value is read as a string.
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            foreach (var pair in JsonObject.Parse(Resources.Load<TextAsset>("Localization").text))
                texts[pair.Key] = pair.Value.Str;
        }
        string text;
        if (texts.TryGetValue(key, out text))
            return text;
        // A missing key logs a warning and returns the key itself, so the screen shows the key
        // rather than nothing.
        Debug.LogWarning("Localization: no text for " + key);
        return key;
    }
}
