using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ChatFilter
{
    /// <summary>
    /// Ban-word filter for player names, coupon codes and chat; the word list comes from BanWord.xml on the asset host.
    /// </summary>
    public static class BanWordFilter
    {
        static List<string> banWords = new List<string>();

        /// <summary>
        /// Reads every <Word>text</Word> of the downloaded list; earlier words are replaced.
        /// </summary>
        public static void CreateContent(string xmlText)
        {
            banWords.Clear();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlText);
            foreach (XmlNode node in doc.GetElementsByTagName("Word"))
            {
                string word = node.InnerText.Trim().ToLowerInvariant();
                if (!string.IsNullOrEmpty(word)) banWords.Add(word);
            }
        }

        /// <summary>
        /// Case-insensitive substring match against the list.
        /// </summary>
        public static bool ContainBanWord(string strmsg)
        {
            if (string.IsNullOrEmpty(strmsg)) return false;
            string lower = strmsg.ToLowerInvariant();
            for (int i = 0; i < banWords.Count; i++)
            {
                if (lower.Contains(banWords[i])) return true;
            }
            return false;
        }

        // Punctuation a chat line may keep; every other symbol (markup such as <color>, braces,
        // slashes, control characters) is dropped.
        const string S_Keep = " .,!?'-_~^()";

        /// <summary>
        /// Keeps letters (any script), digits, spaces and plain punctuation, e.g. "<b>Hi!</b>" gives
        /// "bHi!b".
        /// </summary>
        public static string FilterSpChar(string strmsg)
        {
            if (string.IsNullOrEmpty(strmsg)) return strmsg;
            StringBuilder sb = new StringBuilder(strmsg.Length);
            foreach (char c in strmsg)
            {
                if (char.IsLetterOrDigit(c) || S_Keep.IndexOf(c) >= 0) sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
