using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// The game's dye colour table row (hair, top and eye palettes).
    /// </summary>
    [Serializable]
    public class dColor
    {
        public int id;
        public Color realColor;

        /// <summary>
        /// Six colours, ids 1 to 6. Ids 1, 2 and 3 are the starting hair, top and eye colours.
        /// </summary>
        public static dColor[] LocalDatas()
        {
            Color[] colors = { new Color(0.35f, 0.2f, 0.1f), new Color(1f, 1f, 1f), new Color(0.2f, 0.4f, 0.9f),
                new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.3f), new Color(0.1f, 0.1f, 0.1f) };
            dColor[] ret = new dColor[colors.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dColor();
                ret[i].id = i + 1;
                ret[i].realColor = colors[i];
            }
            return ret;
        }
    }
}
