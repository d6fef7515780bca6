/*
 * A rising wind particle. StartEffect sets its trail sorting order, shifts it sideways by up to
 * half m_RandomRange each way and picks a drift factor of -1.0 to 0.9. Each update lifts it at
 * m_UpValue and counts its life down on scaled time.
 */
using UnityEngine;

namespace ellerix
{
	public class Wind : BaseEffect {

		//上昇速度
		[SerializeField]
		[HeaderAttribute("上昇速度")]
		float m_UpValue = 800;

		//ランダムの振れ幅
		[SerializeField]
		[HeaderAttribute("ランダムの振れ幅")]
		float m_RandomRange = 64.0f;

		float m_RandomValue;

		protected override void StartEffect ()
		{
			base.StartEffect ();

			//エフェクトの表示優先度
			GetComponent<TrailRenderer>().sortingOrder = (int)SortingLayerID.GP_Wind;

			//ランダムの初動にする
			Vector3 pos = transform.position;

			//初期位置をランダムで決める
			pos.x += Random.Range(-m_RandomRange / 2, m_RandomRange / 2);

			transform.position = pos;

			m_RandomValue = Random.Range(-10, 10) / 10.0f;
		}

		protected override void UpdateEffect ()
		{
			Vector3 pos = transform.position;

			//上に移動
			pos.y += m_UpValue * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			// Drift grows with height above the camera: a factor of 0.5 at 300 units above moves
			// it 100 units per second sideways.
			pos.x += m_RandomValue * (pos.y - Camera.main.transform.position.y) * 2 / 3 * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			transform.position = pos;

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
