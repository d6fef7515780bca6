/*
 * Fades a sprite's alpha back and forth. m_WorkTime ping-pongs between 0 and m_LightTime on
 * unscaled time, and alpha is m_WorkTime / m_LightTime * m_AlphaMax; with 1 s and 0.8, the
 * midpoint gives 0.4.
 */
using UnityEngine;

namespace ellerix
{
	//光筋
	public class LightLine : MonoBehaviour {

		//光筋の切り替わり時間
		[SerializeField]
		[HeaderAttribute("光筋の切り替わり時間")]
		float m_LightTime = 1.0f;

		//アルファ値最大
		[SerializeField]
		[HeaderAttribute("アルファ値最大")]
		float m_AlphaMax;

		float m_WorkTime;
		float m_LightColorMove;

		SpriteRenderer m_Render;
		Color	m_Color;

		// Use this for initialization
		void Start () {
			m_Render = GetComponent<SpriteRenderer> ();
			m_Color = m_Render.color;
			// Random phase of 0 to 0.99 s, so instances start at different points in the cycle.
			m_WorkTime = Random.Range (0, 100) / 100.0f;
			m_LightColorMove = 1.0f;
		}

		// Update is called once per frame
		void Update () {

			m_WorkTime += Time.deltaTime * m_LightColorMove;
			
			if(m_WorkTime < 0)
			{
				m_WorkTime = 0;
				m_LightColorMove *= -1.0f;
			}
			else if(m_WorkTime > m_LightTime)
			{
				m_WorkTime = m_LightTime;
				m_LightColorMove *= -1.0f;
			}

			m_Color.a = m_WorkTime / m_LightTime * m_AlphaMax;
			m_Render.color = m_Color;

		}
	}
}
