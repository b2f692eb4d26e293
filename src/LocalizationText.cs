using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The game's string table: Localization.xml from the asset host, <Text key="..." en="..." ko="..." ja="..."/> rows.
/// </summary>
public static class LocalizationText
{
    static Dictionary<string, string> dicEn = new Dictionary<string, string>();
    static Dictionary<string, string> dicLang = new Dictionary<string, string>();
    static string strLang = "en";

    /// <summary>
    /// Replaces the table with the rows of xmlText; the current language is kept.
    /// </summary>
    public static void CreateContent(string xmlText)
    {
        Dictionary<string, string> en = new Dictionary<string, string>();
        Dictionary<string, string> lang = new Dictionary<string, string>();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlText);
        foreach (XmlNode node in doc.GetElementsByTagName("Text"))
        {
            XmlAttribute key = node.Attributes["key"];
            if (key == null) continue;
            XmlAttribute attEn = node.Attributes["en"];
            if (attEn != null) en[key.Value] = attEn.Value;
            XmlAttribute attLang = node.Attributes[strLang];
            if (attLang != null && !string.IsNullOrEmpty(attLang.Value)) lang[key.Value] = attLang.Value;
        }
        dicEn = en;
        dicLang = lang;
        xmlLast = xmlText;
    }

    static string xmlLast = null;

    /// <summary>
    /// "KO", "JA" or "EN"; a language without a text for a key falls back to English.
    /// </summary>
    public static void SetLanguage(string code)
    {
        string lang = string.IsNullOrEmpty(code) ? "en" : code.ToLowerInvariant();
        if (lang == strLang) return;
        strLang = lang;
        if (xmlLast != null) CreateContent(xmlLast);
    }

    /// <summary>
    /// Text of key in the current language, else English, else the key itself.
    /// </summary>
    public static string GetText(string key)
    {
        if (key == null) return string.Empty;
        string text;
        if (dicLang.TryGetValue(key, out text)) return text;
        if (dicEn.TryGetValue(key, out text)) return text;
        return key;
    }
}
