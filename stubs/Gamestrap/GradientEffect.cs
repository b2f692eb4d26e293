// Stand-in for Gamestrap's GradientEffect (plugin not available here): holds the gradient colours set; no mesh is tinted.
using UnityEngine;
using UnityEngine.UI;

namespace Gamestrap
{
    public class GradientEffect : BaseMeshEffect
    {
        public Color top = Color.white;
        public Color bottom = Color.black;
    }
}
