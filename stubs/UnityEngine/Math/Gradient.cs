// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey: only the members the game calls.
namespace UnityEngine
{
    [System.Serializable]
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [System.Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    // Colour and alpha keys are blended separately and linearly; before the first key and after
    // the last the end values hold. A new gradient is opaque white throughout.
    [System.Serializable]
    public partial class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = m_ColorKeys;
            if (ck.Length > 0)
            {
                if (time <= ck[0].time)
                    c = ck[0].color;
                else if (time >= ck[ck.Length - 1].time)
                    c = ck[ck.Length - 1].color;
                else
                {
                    int i = 0;
                    while (time >= ck[i + 1].time)
                        i++;
                    float t = (time - ck[i].time) / (ck[i + 1].time - ck[i].time);
                    c = Color.Lerp(ck[i].color, ck[i + 1].color, t);
                }
            }

            float alpha = 1f;
            GradientAlphaKey[] ak = m_AlphaKeys;
            if (ak.Length > 0)
            {
                if (time <= ak[0].time)
                    alpha = ak[0].alpha;
                else if (time >= ak[ak.Length - 1].time)
                    alpha = ak[ak.Length - 1].alpha;
                else
                {
                    int i = 0;
                    while (time >= ak[i + 1].time)
                        i++;
                    float t = (time - ak[i].time) / (ak[i + 1].time - ak[i].time);
                    alpha = Mathf.Lerp(ak[i].alpha, ak[i + 1].alpha, t);
                }
            }

            return new Color(c.r, c.g, c.b, alpha);
        }
    }
}
