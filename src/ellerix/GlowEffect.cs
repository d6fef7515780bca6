/*
 * Each frame copies EffectManager.Instance.GrowTime into the alpha of this object's SpriteRenderer
 * and UI Image, whichever are present, leaving RGB unchanged, so the glow fades in step with that
 * shared value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix
{
    public class GlowEffect : MonoBehaviour
    {


        private SpriteRenderer m_Render;

        Image img;
        // Use this for initialization
        void Start()
        {
            m_Render = GetComponent<SpriteRenderer>();
            img = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            // アルファ値をセットする
            if (m_Render != null)
            {
                // Color is a struct, so it is copied, changed and written back; changing the copy
                // alone would have no effect.
                Color n_Color = m_Render.color;
                n_Color.a = EffectManager.Instance.GrowTime;//アルファに成長の速度を入れる
                m_Render.color = n_Color;
            }

            if (img != null)
            {
                Color n_Color = img.color;
                n_Color.a = EffectManager.Instance.GrowTime;//アルファに成長の速度を入れる
                img.color = n_Color;

               
            }
        }
    }
}
