// Stand-in for the Unity engine: UnityEngine.Gradient (blended colour and alpha keys).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Keys are always blended linearly, as in Unity's default Blend mode. This stub has no
        /// gradient mode, so nothing here matches Unity's Fixed mode, which holds each key's colour
        /// up to the next key.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color color = m_ColorKeys[m_ColorKeys.Length - 1].color;
            if (time <= m_ColorKeys[0].time) color = m_ColorKeys[0].color;
            else
                for (int i = 1; i < m_ColorKeys.Length; i++)
                    if (time <= m_ColorKeys[i].time)
                    {
                        GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
                        color = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                        break;
                    }

            float alpha = m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
            if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
            else
                for (int i = 1; i < m_AlphaKeys.Length; i++)
                    if (time <= m_AlphaKeys[i].time)
                    {
                        GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
                        alpha = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                        break;
                    }

            color.a = alpha;
            return color;
        }
    }
}
