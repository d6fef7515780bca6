/*
 * A lightning strike. StartThis casts 900 units down from the spawn point against ground-like
 * layers, moves the power to the hit and spawns m_ThunderEffectNum touch effects there.
 * UpdateThis, only in the Move state, counts the life down on scaled time and calls EndThis at
 * zero.
 */
using UnityEngine;

namespace ellerix
{
	public class ThunderPower : BaseGodPower {
		

		//雷粒子のオブジェクト
		[SerializeField]
		[HeaderAttribute("雷粒子プレハブ")]
		GameObject m_Thunder;

		//タッチエフェクト
		[SerializeField]
		GameObject m_ThunderEffect;

		//生存時間
		[HeaderAttribute("生存時間")]
		[SerializeField]
		float m_LifeTime = 0.5f;

		[SerializeField]
		int m_ThunderEffectNum = 10;

		//生存時間
		float m_LifeTimeWork;

		public override void StartThis()
		{
			base.StartThis ();

			//生存時間設定
			m_LifeTimeWork = m_LifeTime;

			// Gimmick is left out of this mask, so the downward ray ignores gimmick colliders and
			// stops on the layers listed.
			int layerMask = (1 << LayerMask.NameToLayer ("Stage")) + 
							(1 << LayerMask.NameToLayer ("Rock")) + 
							(1 << LayerMask.NameToLayer ("BlockGodPower")) +  
							(1 << LayerMask.NameToLayer ("Toge")) +  
							(1 << LayerMask.NameToLayer ("Mobile"));

			//下方向の落下地点を調べる
			var rayCastHit = Physics2D.Raycast(transform.position,new Vector2(0,-1), 900, layerMask);

			transform.position = rayCastHit.point;
			
			for(int i = 0;i<m_ThunderEffectNum;i++)
			{
				Instantiate(m_ThunderEffect,transform.position,Quaternion.identity);
			}
		}

		public override void EndThis()
		{
			base.EndThis ();
		}

		protected override void UpdateThis ()
		{
			//雷粒子移動状態以外ならなにもしない
			if (m_GodPowerState != GodPowerState.Move) {
				return;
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
