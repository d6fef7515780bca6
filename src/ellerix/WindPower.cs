/*
 * A gust. StartThis saves the spawn point and parks the object at x -1000 before the base start.
 * In the Move state, UpdateThis first waits m_LifeStartTime; when that ends, it moves back to the
 * spawn point and replaces the WindRect line under its parent. It then spawns wind particles at
 * random gaps and counts its life down, ending at zero. With the defaults of 0.1 s wait and 1 s
 * life, the gust lasts about 1.1 s of scaled time.
 */
using UnityEngine;

namespace ellerix
{
	public class WindPower : BaseGodPower {

		//発生待ち時間
		[SerializeField]
		[HeaderAttribute("発生待ち時間")]
		float m_LifeStartTime = 0.1f;

		//発生待ち時間
		float m_LifeStartTimeWork;

		//生存時間
		[SerializeField]
		[HeaderAttribute("生存時間")]
		float m_LifeTime = 1.0f;

		//生存時間
		float m_LifeTimeWork;

		//風の粒子のオブジェクト
		[SerializeField]
		[HeaderAttribute("風の粒子プレハブ")]
		GameObject m_Wind;

		//風の射線のオブジェクト
		[SerializeField]
		GameObject m_WindRect;

		//生成時間
		[SerializeField]
		[HeaderAttribute("雨粒生成時間幅")]
		float m_CreateTimeMax = 0.5f;
		
		//生成時間
		[SerializeField]
		float m_CreateTimeMin = 0.1f;
		
		//生成時間
		float m_CreateTime;

		//作成位置
		Vector3 m_CreatePos;

		public override void StartThis()
		{
			//作成地点	
			m_CreatePos = transform.position;

			//作成位置
			transform.position = new Vector3(-1000, 0 ,0);

			//生成間隔を調整
			m_CreateTime = Random.Range (m_CreateTimeMin, m_CreateTimeMax);

			//生存時間設定
			m_LifeTimeWork = m_LifeTime;

			//発生前の時間
			m_LifeStartTimeWork = m_LifeStartTime;

			base.StartThis ();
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

			//発生待ち時間
			if(m_LifeStartTimeWork > 0)
			{
				m_LifeStartTimeWork -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;					
				
				//待ち時間を判定してパーティクル生成開始
				if (m_LifeStartTimeWork <= 0) {

					//作成位置設定
					transform.position = m_CreatePos;

					//射線を消す
					Transform tra = transform.parent.Find("WindRect(Clone)");

					if(tra)
					{
						Destroy(tra.gameObject);
					}

					//風の射線生成
					GameObject go = (GameObject)GameObject.Instantiate(m_WindRect);

					go.transform.position = transform.position;
					go.transform.parent = transform.parent;
				}
				else
				{
					// While waiting, neither particles nor the life countdown run; the frame on
					// which the wait ends falls through and spawns normally.
					return;
				}
			}

			//生成時間を調整
			m_CreateTime -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
		
			//生成時間超えていたら
			if (m_CreateTime <= 0) {

				//パーティクル生成
				GameObject go = Instantiate(m_Wind,transform.position,Quaternion.identity) as GameObject;
				go.transform.parent = transform.parent;

				//生成間隔を調整
				m_CreateTime = Random.Range (m_CreateTimeMin, m_CreateTimeMax);
			}

			//生存時間を削る
			m_LifeTimeWork -= Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;					
			
			//生存時間を判定して消す
			if (m_LifeTimeWork <= 0) {
				
				EndThis ();
			}

		}
	}
}
