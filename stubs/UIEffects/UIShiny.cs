// Stand-in for Coffee.UIEffects' UIShiny (plugin not available here): holds the effect factor set; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIEffects
{
    public class UIShiny : BaseMeshEffect
    {
        private float m_EffectFactor;

        public float effectFactor
        {
            get { return m_EffectFactor; }
            set { m_EffectFactor = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}

// Imported only (BattleMgr.Damage.cs:7); nothing from it is used.
namespace UIEffect
{
    internal static class ImportOnlyPlaceholder
    {
    }
}
