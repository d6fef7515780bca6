/*
 * A spark that flies out in a random direction and shrinks away. StartEffect picks a start life of
 * 0.1 to 0.297 (ints 30–89 over 300), an angle of -60 to 59 degrees and a speed of 300 to 499, and
 * turns the spark up along that angle. Each update moves it, sets its scale to m_LifeTime /
 * m_LifeTimeStart and ends it when m_LifeTime runs out.
 */
using UnityEngine;

namespace ellerix
{
	public class ThunderEffect : BaseEffect {

		//回転
		float m_Rotate;

		//移動量
		float m_MoveValue;

		//移動方向
		Vector2	m_MoveVec;

		//サイズ最低値
		[HeaderAttribute("サイズ設定")]
		[SerializeField]
		int m_ScaleMin = 30;

		//サイズ最大値
		[SerializeField]
		int m_ScaleMax = 90;

		//スタート時のLifeTime
		float m_LifeTimeStart;

		//回転角度最低値
		[HeaderAttribute("回転設定")]
		[SerializeField]
		int m_RotateMin = -60;
		
		//回転角度最大値
		[SerializeField]
		int m_RotateMax = 60;

		//移動速度最低値
		[HeaderAttribute("移動速度設定")]
		[SerializeField]
		int m_MoveMin = 300;
		
		//移動速度最大値
		[SerializeField]
		int m_MoveMax = 500;

		protected override void StartEffect ()
		{
			//開始処理
			base.StartEffect ();

			//LifeTimeを設定
			m_LifeTimeStart = Random.Range(m_ScaleMin, m_ScaleMax) / 300.0f;

			//ランダムで回転角度と移動量を決める
			m_Rotate = Random.Range (m_RotateMin, m_RotateMax);
			m_MoveValue = Random.Range (m_MoveMin, m_MoveMax);

			//回転を設定
			transform.rotation = Quaternion.AngleAxis (m_Rotate, Vector3.forward);

			//移動方向を決める
			m_MoveVec = Quaternion.AngleAxis (m_Rotate, Vector3.forward) * Vector3.up;
		}

		protected override void UpdateEffect ()
		{
			//移動
			transform.position += (Vector3)m_MoveVec * m_MoveValue * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			//小さくする
			transform.localScale = Vector3.one * m_LifeTime  / m_LifeTimeStart;

			//ライフタイムを減らす
			m_LifeTime -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			//終了処理
			if(m_LifeTime <= 0)
			{
				EndEffect();
			}
		}
	}
}
