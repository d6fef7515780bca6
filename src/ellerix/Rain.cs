/*
 * One raindrop effect. StartEffect shifts it sideways by up to half m_RandomRange each way (±32
 * with 64) and picks an alpha between m_AlphaMin and m_AlphaMax. Each update it falls m_FallValue
 * units per scaled second and probes m_FallDistance below until it finds ground; once it reaches
 * that point it spawns the splash and ends.
 */
using UnityEngine;

namespace ellerix
{
	public class Rain : BaseEffect {

		//地面に落ちたエフェクト
		[SerializeField]
		[HeaderAttribute("落ちた雨粒のエフェクト")]
		GameObject m_DropedRain;

		//ランダムの振れ幅
		[SerializeField]
		[HeaderAttribute("ランダムの振れ幅")]
		float m_RandomRange = 64.0f;

		//落下速度
		[HeaderAttribute("落下速度")]
		[SerializeField]
		float m_FallValue = 800;

		//落下距離
		[SerializeField]
		float m_FallDistance = 30;

		[SerializeField]
		float m_AlphaMax = 1;
		
		[SerializeField]
		float m_AlphaMin = 0.1f;

		//ヒット座標
		Vector2 m_HitPoint;

		//レイをぶつけるレイヤー
		int m_LayerMask;

		protected override void StartEffect ()
		{
			base.StartEffect ();

			m_HitPoint = Vector2.zero;

			Vector3 pos = transform.position;

			//初期位置をランダムで決める
			pos.x += Random.Range(-m_RandomRange / 2, m_RandomRange / 2);
			transform.position = pos;

			SpriteRenderer render = GetComponentInChildren<SpriteRenderer>();

			Color col = render.color;
			col.a = Random.Range(m_AlphaMin, m_AlphaMax);
			render.color = col;

			//当たり判定のみレイヤーマスク
			m_LayerMask = (1 << LayerMask.NameToLayer ("Stage")) +
						(1 << LayerMask.NameToLayer ("BlockGodPower")) +
						(1 << LayerMask.NameToLayer ("Toge")) +
						(1 << LayerMask.NameToLayer ("Mobile"));
		}

		protected override void UpdateEffect ()
		{
			Vector3 pos = transform.position;

			//落下
			pos.y -= m_FallValue * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			transform.position = pos;

			//ヒットしていなければレイを飛ばす
			if(m_HitPoint == Vector2.zero)
			{
				var hit = Physics2D.Raycast(pos,new Vector2(0,-1), m_FallDistance, m_LayerMask);

				//ヒットしていれば
				if(hit.transform != null)
				{
					m_HitPoint = hit.point;
				}
			}
			else
			{
				//ヒット座標まで落ちていれば
				if(m_HitPoint.y >= transform.position.y)
				{
					//落ちた雨粒のエフェクトを生成
					GameObject go = GameObject.Instantiate(m_DropedRain,m_HitPoint + Vector2.up * 5,Quaternion.identity) as GameObject;
					go.transform.parent = transform.parent;

					EndEffect();
				}
			}
		}
	}
}
