using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text lookup by key. The table is the text asset "Localization" in Resources: the first line
/// names the columns ("KEY,cn,..."), every other line is one key and its text in each language.
/// A field holding a comma is wrapped in double quotes ("" inside it is one quote), and a
/// written \n in a text is a line break. The table is read once, on the first lookup.
/// </summary>
public static class Localization
{
    public static string language = "cn";

    // language -> (key -> text)
    private static Dictionary<string, Dictionary<string, string>> Texts;

    /// <summary>
    /// The current language's text for the key; the key itself where the table has none, so a
    /// text that is already localized (or a plain number) passes through unchanged.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
            return "";
        if (Texts == null)
            fn_LoadTable();

        Dictionary<string, string> langTexts;
        string value;
        if (Texts.TryGetValue(language, out langTexts) && langTexts.TryGetValue(key, out value) && value != "")
            return value;
        return key;
    }

    /// <summary>
    /// Switches the language and lets every listener (LocalizationText and the open panels)
    /// show its texts again. A language the table has no column for is ignored.
    /// </summary>
    public static void SwitchLanguage(string name)
    {
        if (Texts == null)
            fn_LoadTable();
        if (string.IsNullOrEmpty(name) || !Texts.ContainsKey(name))
            return;
        language = name;
        Debug.Log("SwitchLanguage: " + name);
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize();
    }

    static void fn_LoadTable()
    {
        Texts = new Dictionary<string, Dictionary<string, string>>();
        TextAsset ta = Resources.Load("Localization") as TextAsset;
        if (ta == null)
        {
            Debug.Log("Localization: no table, keys are shown as they are");
            return;
        }

        List<List<string>> rows = fn_ParseCsv(ta.text);
        if (rows.Count == 0)
            return;

        // Header: KEY, then one column per language.
        List<string> header = rows[0];
        for (int c = 1; c < header.Count; c++)
        {
            string lang = header[c].Trim();
            if (lang != "" && !Texts.ContainsKey(lang))
                Texts.Add(lang, new Dictionary<string, string>());
        }

        for (int r = 1; r < rows.Count; r++)
        {
            List<string> row = rows[r];
            string key = row[0].Trim();
            if (key == "")
                continue;
            for (int c = 1; c < row.Count && c < header.Count; c++)
            {
                Dictionary<string, string> langTexts;
                if (!Texts.TryGetValue(header[c].Trim(), out langTexts))
                    continue;
                // A later line with the same key replaces the earlier one.
                langTexts[key] = row[c].Replace("\\n", "\n");
            }
        }
    }

    /// <summary>
    /// Splits CSV text into rows of fields. Quoted fields may hold commas, line breaks and ""
    /// for a quote; blank lines are skipped.
    /// </summary>
    static List<List<string>> fn_ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool inQuotes = false;
        bool rowHasText = false;

        // A UTF-8 byte-order mark at the start is not part of the first key.
        int start = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
        for (int i = start; i < text.Length; i++)
        {
            char ch = text[i];
            if (inQuotes)
            {
                if (ch == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        inQuotes = false;
                }
                else
                    field.Append(ch);
            }
            else if (ch == '"')
            {
                inQuotes = true;
                rowHasText = true;
            }
            else if (ch == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
                rowHasText = true;
            }
            else if (ch == '\r' || ch == '\n')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                if (rowHasText || field.Length > 0)
                {
                    row.Add(field.ToString());
                    rows.Add(row);
                }
                row = new List<string>();
                field.Length = 0;
                rowHasText = false;
            }
            else
            {
                field.Append(ch);
                rowHasText = true;
            }
        }
        if (rowHasText || field.Length > 0)
        {
            row.Add(field.ToString());
            rows.Add(row);
        }
        return rows;
    }
}

/// <summary>
/// Raised when the language changes; panels and LocalizationText subscribe while enabled.
/// </summary>
public static class LocalizationManager
{
    public static Action OnLocalize;
}

/// <summary>
/// Shows the text of KeyString on the Text of its object. Up to four extra texts (each looked
/// up as a key too, so a key or a plain text both work) go into the {0}..{3} places of the
/// key's text, or follow it when the text has no such places.
/// </summary>
public class LocalizationText : MonoBehaviour
{
    private string keyString = "";
    private string[] ExtTexts = new string[4] { "", "", "", "" };

    public string KeyString
    {
        get { return keyString; }
        set
        {
            keyString = value;
            OnLocalize();
        }
    }

    public void fn_SetExtText(string key, string ext0, string ext1, string ext2, string ext3)
    {
        ExtTexts[0] = ext0 ?? "";
        ExtTexts[1] = ext1 ?? "";
        ExtTexts[2] = ext2 ?? "";
        ExtTexts[3] = ext3 ?? "";
        KeyString = key;
    }

    void OnEnable()
    {
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }

    public void OnLocalize()
    {
        // No key and no extra text: the text set in the scene stays as it is.
        if (string.IsNullOrEmpty(keyString) && Array.TrueForAll(ExtTexts, string.IsNullOrEmpty))
            return;

        Text text = GetComponent<Text>();
        if (text == null)
            return;

        string str = Localization.Get(keyString);
        if (str.Contains("{0}"))
        {
            for (int i = 0; i < ExtTexts.Length; i++)
                str = str.Replace("{" + i + "}", Localization.Get(ExtTexts[i]));
        }
        else
        {
            for (int i = 0; i < ExtTexts.Length; i++)
                str += Localization.Get(ExtTexts[i]);
        }
        text.text = str;
    }
}
