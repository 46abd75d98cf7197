using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the texts of the chosen language, read from DataFiles/Languages/[language].json as one
/// flat JSON object of key/text pairs. A key without a text is returned as it is, so a missing
/// translation shows its key instead of an empty label.
/// </summary>
public static class LocalizationManager
{
    /// <summary>
    /// The language file that every other language is checked against, and the one used when the
    /// chosen language cannot be read.
    /// </summary>
    private const string DefaultLanguage = "en";

    private static Dictionary<string, string> localizedText = new Dictionary<string, string>();
    private static readonly StringBuilder keyBuilder = new StringBuilder();

    /// <summary>
    /// Set by LoadLocalizedText when the chosen language could not be read, or, when the caller
    /// asked for the check, lacks keys that the default language has. GameController reads it
    /// once the game has started and tells the player.
    /// </summary>
    public static bool languageError;

    /// <summary>
    /// The culture of the loaded language, for dates and times. A language name that is no known
    /// culture gives the invariant culture.
    /// </summary>
    public static CultureInfo Culture { get; private set; } = CultureInfo.InvariantCulture;

    private static string GetLanguageFilePath(string language)
    {
        return Application.dataPath + "/DataFiles/Languages/" + language + ".json";
    }

    /// <summary>
    /// Reads the texts of the language. An unreadable language falls back to the default one and
    /// sets languageError. With fillMissingFromDefault the keys the language lacks are taken from
    /// the default language, which also sets languageError.
    /// </summary>
    public static void LoadLocalizedText(string language, bool fillMissingFromDefault)
    {
        languageError = false;

        if (string.IsNullOrEmpty(language))
        {
            language = DefaultLanguage;
        }

        Dictionary<string, string> texts = ReadLanguageFile(language);

        if (texts == null)
        {
            languageError = true;

            if (!language.Equals(DefaultLanguage))
            {
                language = DefaultLanguage;
                texts = ReadLanguageFile(language);
            }
        }
        else if (fillMissingFromDefault && !language.Equals(DefaultLanguage))
        {
            Dictionary<string, string> defaultTexts = ReadLanguageFile(DefaultLanguage);

            if (defaultTexts != null)
            {
                foreach (KeyValuePair<string, string> pair in defaultTexts)
                {
                    if (!texts.ContainsKey(pair.Key))
                    {
                        texts.Add(pair.Key, pair.Value);
                        languageError = true;
                    }
                }
            }
        }

        localizedText = texts ?? new Dictionary<string, string>();
        Culture = GetCulture(language);
    }

    private static Dictionary<string, string> ReadLanguageFile(string language)
    {
        string path = GetLanguageFilePath(language);

        if (!File.Exists(path))
        {
            Debug.LogError("[LOCALIZATION]: Language file not found: " + path);
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }
        catch (Exception ex)
        {
            Debug.LogError("[LOCALIZATION]: Language file could not be read: " + path);
            Debug.LogException(ex);
            return null;
        }
    }

    private static CultureInfo GetCulture(string language)
    {
        try
        {
            return CultureInfo.GetCultureInfo(language);
        }
        catch (Exception)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    public static string GetLocalizedValue(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return "";
        }

        if (localizedText.TryGetValue(key, out string value))
        {
            return value;
        }

        return key;
    }

    /// <summary>
    /// Fills the placeholders {0}, {1}, ... of the key's text with the arguments in that order,
    /// e.g. "Day {0}, year {1}" with 3 and 2 gives "Day 3, year 2".
    /// </summary>
    public static string GetLocalizedValueVariables(string key, params object[] variables)
    {
        string text = GetLocalizedValue(key);

        if (variables == null)
        {
            return text;
        }

        for (int i = 0; i < variables.Length; i++)
        {
            text = text.Replace("{" + i + "}", variables[i] != null ? variables[i].ToString() : "");
        }

        return text;
    }

    /// <summary>
    /// The generic key of an enum value or enum name, e.g. EmployeeType.HRDirector gives
    /// "generic.key.hr-director". With localize the key's text is returned instead.
    /// </summary>
    public static string GetGenericKeyFromEnum<T>(this T value, bool localize = false)
    {
        return GetGenericKeyFromReadableEnumString(Utils.ConvertEnumStringToReadableString(value.ToString()), localize);
    }

    /// <summary>
    /// The generic key of an enum name already made readable, e.g. "Security Officer" gives
    /// "generic.key.security-officer". With localize the key's text is returned instead.
    /// </summary>
    public static string GetGenericKeyFromReadableEnumString(string readableEnumString, bool localize = false)
    {
        string key = "generic.key." + ToKeyName(readableEnumString);

        return localize ? GetLocalizedValue(key) : key;
    }

    /// <summary>
    /// The localized name of an item type, read from "object-name.key.[item]".
    /// </summary>
    public static string GetObjectNameKeyFromEnum(Enums.ItemType itemType)
    {
        return GetObjectNameKeyFromEnum(itemType.ToString());
    }

    public static string GetObjectNameKeyFromEnum(string itemType)
    {
        return GetLocalizedValue("object-name.key." + ToKeyName(Utils.ConvertEnumStringToReadableString(itemType)));
    }

    /// <summary>
    /// The localized plural name of an item type, read from "object-plural-name.key.[item]".
    /// </summary>
    public static string GetObjectPluralNameKeyFromEnum(Enums.ItemType itemType)
    {
        return GetObjectPluralNameKeyFromEnum(itemType.ToString());
    }

    public static string GetObjectPluralNameKeyFromEnum(string itemType)
    {
        return GetLocalizedValue("object-plural-name.key." + ToKeyName(Utils.ConvertEnumStringToReadableString(itemType)));
    }

    /// <summary>
    /// Lower case with the spaces turned into dashes: "Check In Desk" gives "check-in-desk".
    /// </summary>
    private static string ToKeyName(string readableString)
    {
        keyBuilder.Clear();

        if (readableString == null)
        {
            return "";
        }

        string trimmed = readableString.Trim();
        for (int i = 0; i < trimmed.Length; i++)
        {
            keyBuilder.Append(trimmed[i] == ' ' ? '-' : char.ToLowerInvariant(trimmed[i]));
        }

        return keyBuilder.ToString();
    }
}
