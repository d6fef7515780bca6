/*
 * Drives one shared glow value, exposed as GrowTime, that swings back and forth between m_AlphaMin
 * and m_AlphaMax. It can also end or count the effects parented under this object. The value
 * starts at the maximum and falls first. Its speed is scaled by the game time scale and by
 * m_AlphaSpeed.
 */
using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// エフェクト管理クラス
	/// </summary>
	public class EffectManager : SingletonMonoBehaviour<EffectManager>
	{
		/// <summary>
		/// キラリと光る時間
		/// </summary>
		[SerializeField]
		[Header("グロウアルファ値最大")]
		private float m_AlphaMax;

		[SerializeField]
		[Header("グロウアルファ値最大")]
		private float m_AlphaMin;

		/// <summary>
		/// キラリ時間
		/// </summary>
		private float m_GrowTime = 1.0f;

		/// <summary>
		/// アルファ値変化速度
		/// </summary>
		[SerializeField]
		[Header("グロウアルファ速度")]
		private float m_AlphaSpeed = 1.0f;

		/// <summary>
		/// 光る時間倍率
		/// </summary>
		private float m_GrowValue = -1;

		void Start()
		{
			// Starting at the maximum makes the first Update set the direction to -1, so the value
			// falls first.
			m_GrowTime = m_AlphaMax;
		}

		/// <summary>
		/// キラリ時間取得
		/// </summary>
		public float GrowTime
		{
			get { return m_GrowTime; }
		}

		void Update ()
		{
			//	反転させる
			if (m_GrowTime <= m_AlphaMin)
			{
				// Clamping before the step stops overshoot from building up; with a minimum of 0.2
				// the value rises again from exactly 0.2.
				m_GrowValue = 1.0f;
				m_GrowTime = m_AlphaMin;
			}
			else if (m_GrowTime >= m_AlphaMax)
			{
				m_GrowValue = -1.0f;
				m_GrowTime = m_AlphaMax;
			}

			// TimeManager's TimeScale multiplies the step, so a scale of 0 freezes the glow.
			m_GrowTime += Time.deltaTime * m_GrowValue * TimeManager.Instance.TimeScale * m_AlphaSpeed;
		}

		/// <summary>
		/// 付属エフェクト停止
		/// </summary>
		public void ResetThis()
		{
			BaseEffect[] effects = GetComponentsInChildren<BaseEffect>();
			foreach (BaseEffect pEffect in effects)
			{
				pEffect.EndEffect();
			}

		}

		/// <summary>
		/// アクティブなエフェクトの現在数を出す
		/// </summary>
		/// <returns></returns>
        public int GetEffectNum()
        {
			// Counts every direct child, active or inactive, so effects that are still parented
			// here are included.
			return transform.childCount;
        }
    }
}
