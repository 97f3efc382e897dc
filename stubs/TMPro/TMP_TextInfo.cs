// Stand-in for TextMesh Pro's TMP_TextInfo, TMP_LinkInfo and TMP_TextUtilities: the visible text (tags stripped) is laid out on one line, one screen unit per character.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;

        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        // Strips every <...> tag; a <link="id"> (quotes optional) opens a link that the next </link> closes.
        internal static TMP_TextInfo Parse(string text)
        {
            var visible = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            int openLink = -1;
            string openId = null;
            int i = 0;
            while (i < text.Length)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close < 0)
                {
                    visible.Append(text[i++]);
                    continue;
                }
                string tag = text.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("link="))
                {
                    openLink = visible.Length;
                    openId = tag.Substring(5).Trim('"', '\'');
                }
                else if (tag == "/link" && openLink >= 0)
                {
                    links.Add(new TMP_LinkInfo
                    {
                        id = openId,
                        linkTextfirstCharacterIndex = openLink,
                        linkTextLength = visible.Length - openLink
                    });
                    openLink = -1;
                }
                i = close + 1;
            }
            return new TMP_TextInfo { linkCount = links.Count, linkInfo = links.ToArray() };
        }
    }

    public static class TMP_TextUtilities
    {
        // Character i covers screen x in [i, i + 1); returns the link over position.x, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            int character = Mathf.FloorToInt(position.x);
            for (int i = 0; i < info.linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.linkTextfirstCharacterIndex && character < link.linkTextfirstCharacterIndex + link.linkTextLength)
                    return i;
            }
            return -1;
        }
    }
}
