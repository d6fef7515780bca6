/*
 * A rain cloud. StartThis keeps the spawn point, builds a hit mask, picks a first burst delay and
 * sets the life. In the Move state, UpdateThis lowers the power toward the ground found below the
 * spawn point and fires bursts of drops from the spawn point at random gaps (0.1 to 0.5 s by
 * default). It calls EndThis when the scaled life runs out.
 */
using UnityEngine;

namespace ellerix
{
	public class WaterPower : BaseGodPower {

		//水粒子のオブジェクト
		[SerializeField]
		[HeaderAttribute("雨粒プレハブ")]
		GameObject m_Rain;

		//作成座標
		Vector2	m_CreatePos;

		//レイをぶつけるレイヤー
		int m_LayerMask;

		//生存時間
		[HeaderAttribute("生存時間")]
		[SerializeField]
		float m_LifeTime = 1.0f;

		//落下速度
		[SerializeField]
		[HeaderAttribute("落下速度")]
		float m_FallValue = 60;

		//生存時間
		float m_LifeTimeWork;
		
		//生成時間
		[SerializeField]
		[HeaderAttribute("雨粒生成時間幅")]
		float m_CreateTimeMax = 0.5f;
		
		//生成時間
		[SerializeField]
		float m_CreateTimeMin = 0.1f;

		float m_CreateTime;

		public override void StartThis()
		{
			base.StartThis ();

			//作成地点保存
			m_CreatePos = transform.position;	

			//当たり判定のみレイヤーマスク
			m_LayerMask = (1 << LayerMask.NameToLayer ("Stage")) +
						(1 << LayerMask.NameToLayer ("BlockGodPower")) +
						(1 << LayerMask.NameToLayer ("Toge")) +
						(1 << LayerMask.NameToLayer ("Mobile"));

			m_CreateTime = Random.Range (m_CreateTimeMin, m_CreateTimeMax);
			
			//生存時間設定
			m_LifeTimeWork = m_LifeTime;
		}

		public override void EndThis()
		{
			base.EndThis ();
		}

		protected override void UpdateThis ()
		{
			//移動状態以外ならなにもしない
			if (m_GodPowerState != GodPowerState.Move) {
				return;
			}

			//ぶつかった判定を取る
			var rayCastHit = Physics2D.Raycast(m_CreatePos,new Vector2(0,-1), 900, m_LayerMask);

			//地面より上にいれば
			if(rayCastHit.point.y < transform.position.y)
			{
				Vector3 pos = transform.position;
				pos.y -= m_FallValue * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale * Time.deltaTime;
				transform.position = pos;


				//地面を越えていれば
				if(rayCastHit.point.y >= transform.position.y)
				{
					transform.position = rayCastHit.point;
				}
			}

			// Rain bursts run on scaled time like the power's life; each burst makes four drops.
			m_CreateTime -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			
			if (m_CreateTime <= 0) {
				
				//パーティクル生成
				Instantiate(m_Rain,m_CreatePos,Quaternion.identity);
				Instantiate(m_Rain,m_CreatePos,Quaternion.identity);
				Instantiate(m_Rain,m_CreatePos,Quaternion.identity);
				Instantiate(m_Rain,m_CreatePos,Quaternion.identity);
				
				//生成間隔を調整
				m_CreateTime = Random.Range (m_CreateTimeMin, m_CreateTimeMax);
			}

			//生存時間を削る
			m_LifeTimeWork -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;					
			
			//生存時間を判定して終了
			if (m_LifeTimeWork <= 0) {
				
				//終了処理
				EndThis ();
			}
		}
	}
}
