/*
 * Turns touch input into the four assist powers. Each frame, Update counts down one cooldown per
 * element. While an in-game touch is held and GodPowerManager has an element selected,
 * UpdateGodPower draws the spawn and landing markers for that element if it is off cooldown, and
 * records it in m_CreateType. On touch release, CreateGodPower fires the recorded element's power
 * object, restarts that element's cooldown and clears m_CreateType, so each release fires at most
 * once. ResetThis zeroes the cooldowns, hides the markers and ends all four powers.
 */
using UnityEngine;

namespace ellerix
{
	//アシスト管理
	public class GodPowerCreater : MonoBehaviour {
		
		//タッチ管理クラス
		TouchManager m_TouchManager;

		//神の力管理クラス
		GodPowerManager m_GodPowerManager;

		//メイン表示のカメラ
		Camera m_MainCamera;

		[HeaderAttribute("神の力プレハブ")]

		//アシスト用プレハブ
		[SerializeField]
		EarthPower m_EathPower;

		//アシスト用プレハブ
		[SerializeField]
		WindPower m_WindPower;

		//アシスト用プレハブ
		[SerializeField]
		WaterPower m_WaterPower;

		//アシスト用プレハブ
		[SerializeField]
		ThunderPower m_ThunderPower;

		//生成地点表示オブジェクト
		[HeaderAttribute("アシスト表示オブジェクト")]
		public GameObject CreatePoint;


		//落下地点
		public GameObject PowerPoint;

		//オフセット座標
		[SerializeField]
		[HeaderAttribute("生成座標オフセット")]
		Vector2 m_CreatePosOffset;

		//アシスト生成の高さ(カメラ基準)
		[SerializeField]
		[HeaderAttribute("神の力生成座標")]
		float CreateHeight = 480;

		//土生成間隔
		[SerializeField]
		[HeaderAttribute("神の力クールタイム")]
		float m_EathCoolTime = 1.0f;

		//風生成間隔
		[SerializeField]
		float m_WindCoolTime = 1.0f;
		
		//水生成間隔
		[SerializeField]
		float m_WaterCoolTime =	1.0f;
		
		//雷生成間隔
		[SerializeField]
		float m_ThunderCoolTime = 1.0f;

		//土生成間隔
		float m_EathCoolTimeWork;
		
		//風生成間隔
		float m_WindCoolTimeWork;
		
		//水生成間隔
		float m_WaterCoolTimeWork;
		
		//雷生成間隔
		float m_ThunderCoolTimeWork;

		//作成するもの
		GodPowerManager.ElementType	m_CreateType;

		//アクティブかどうか
		bool m_IsPointActive;

		//生成地点
		Vector2 m_CreatePos;

		//落下地点
		Vector2 m_PowerPos;

		//レイヤーマスク
		int m_LayerMask;

		void Start () {

			//タッチ管理クラスを取得
			m_TouchManager	= SingletonMonoBehaviour<TouchManager>.Instance;
			
			//神の力管理クラスを取得
			m_GodPowerManager	= SingletonMonoBehaviour<GodPowerManager>.Instance;

			//メインカメラを取得する
			m_MainCamera	= Camera.main;

			// Starting at None means a release before any marker frame fires nothing.
			m_CreateType = GodPowerManager.ElementType.None;

			//レイヤーマスク設定
			m_LayerMask = (1 << LayerMask.NameToLayer ("Stage")) +
						(1 << LayerMask.NameToLayer ("Gimmick")) +
						(1 << LayerMask.NameToLayer ("Rock")) + 
						(1 << LayerMask.NameToLayer ("BlockGodPower")) + 
						(1 << LayerMask.NameToLayer ("Mobile"));
		}
	

		void Update () {

			//クールタイム更新
			if (m_EathCoolTimeWork > 0)
			{
				m_EathCoolTimeWork -= Time.deltaTime;
			}
			
			//クールタイム更新
			if (m_WindCoolTimeWork > 0)
			{
				m_WindCoolTimeWork -= Time.deltaTime;
			}
			
			//クールタイム更新
			if (m_WaterCoolTimeWork > 0)
			{
				m_WaterCoolTimeWork -= Time.deltaTime;
			}
			
			//クールタイム更新
			if (m_ThunderCoolTimeWork > 0)
			{
				m_ThunderCoolTimeWork -= Time.deltaTime;
			}


			//ゲーム内タッチしているかどうか
			if (SingletonMonoBehaviour<TouchManager>.Instance.IsInGameTouch && m_GodPowerManager.Type != GodPowerManager.ElementType.None)
			{
				UpdateGodPower();
			}
			else
			{
				CreatePoint.SetActive(false);
				PowerPoint.SetActive(false);
			}

			//タッチボタンを離したかどうか
			if (m_TouchManager.IsInGameTouchUp)
			{
				//アシスト生成
				CreateGodPower ();
			}
		}

		/// <summary>
		/// Places the spawn marker above the touch and the landing marker where a downward ray
		/// first meets the mask. Example: camera y 100 and CreateHeight 480 put the spawn height at
		/// 340; the ray starts there, without m_CreatePosOffset, and runs Screen.height units down.
		/// Only a positive hit distance shows the landing marker.
		/// </summary>
		void RayCastGuide()
		{
			//タッチしている画面上の座標を取得
			Vector2 worldPos	= m_TouchManager.TouchPointGrid;
			//カメラ中心の座標を取得
			worldPos.y			= m_MainCamera.transform.position.y + CreateHeight / 2.0f;
			
			//生成座標を座標取得
			m_CreatePos = worldPos + m_CreatePosOffset;
			
			//下方向にレイを出す
			var rayCastHit = Physics2D.Raycast(worldPos, new Vector2(0, -1), Screen.height, m_LayerMask);
			//ヒットした座標を取得
			m_PowerPos = rayCastHit.point;
			
			//作成ガイドを表示
			CreatePoint.SetActive(true);

			//ヒットしているかどうか
			if(rayCastHit.distance > 0)
			{
				//ターゲット位置表示
				PowerPoint.SetActive(true);
			}
			else
			{
				//ターゲット位置非表示
				PowerPoint.SetActive(false);
			}
			
			//ガイド画像の座標を更新
			CreatePoint.transform.position = m_CreatePos;
			
			//ガイド画像の座標を更新
			PowerPoint.transform.position = m_PowerPos;
		}

		void UpdateEarth()
		{
			RayCastGuide();
			
			m_CreateType = GodPowerManager.ElementType.Earth;

		}

		/// <summary>
		/// Wind needs no raycast, and both markers always show. The spawn point sits at camera y +
		/// CreateHeight/2 and the landing point at camera y - CreateHeight/2 (340 and -140 for
		/// camera y 100 and height 480). The offset moves only the drawn spawn marker, not
		/// m_CreatePos.
		/// </summary>
		void UpdateWind()
		{
			CreatePoint.SetActive(true);
			PowerPoint.SetActive(true);
			
			//タッチしている画面上の座標を取得
			Vector2 worldPos	= m_TouchManager.TouchPointGrid;
			//カメラ中心の座標を取得
			worldPos.y		= m_MainCamera.transform.position.y + CreateHeight / 2.0f;
			
			//生成座標を座標取得
			m_CreatePos = worldPos;

			//カメラ中心の座標を取得
			worldPos.y		= m_MainCamera.transform.position.y - CreateHeight / 2.0f;
			m_PowerPos = worldPos;
			
			//ガイド画像の座標を更新
			CreatePoint.transform.position = m_CreatePos + m_CreatePosOffset;
			
			//ガイド画像の座標を更新
			PowerPoint.transform.position = m_PowerPos;
			
			m_CreateType = GodPowerManager.ElementType.Wind;
		}

		void UpdateWater()
		{
			RayCastGuide();
			m_CreateType = GodPowerManager.ElementType.Water;
		}

		void UpdateThunder()
		{
			RayCastGuide();
			m_CreateType = GodPowerManager.ElementType.Thunder;
		}

		/// <summary>
		/// An element still cooling down does nothing this frame, leaving marker visibility and
		/// m_CreateType as they were.
		/// </summary>
		void UpdateGodPower()
		{
			//ガイド表示
			switch (m_GodPowerManager.Type)
			{
				case GodPowerManager.ElementType.Earth:

					if(m_EathCoolTimeWork > 0)
					{
						break;
					}

					UpdateEarth();
					break;
				case GodPowerManager.ElementType.Wind:

					if(m_WindCoolTimeWork > 0)
					{
						break;
					}

					UpdateWind();
					break;
				case GodPowerManager.ElementType.Water:
					
					if(m_WaterCoolTimeWork > 0)
					{
						break;
					}

					UpdateWater();
					break;
				
				case GodPowerManager.ElementType.Thunder:
					
					if(m_ThunderCoolTimeWork > 0)
					{
						break;
					}

					UpdateThunder();
					break;
			}
		}

		void CreateGodPower()
		{
			//アシスト生成
			switch (m_CreateType)
			{
			case GodPowerManager.ElementType.Earth:

				if(m_EathCoolTimeWork > 0)
				{
					break;
				}

				//地面にヒットしていないかどうか
				if(!m_EathPower.IsHitGround)
				{
					break;
				}

				//石が落ちてきているかどうか
				if(m_EathPower.State == RockGimmick.StoneState.Cannon)
				{
					break;
				}

				//エフェクト再生
				m_EathPower.CrashEffect();

				// Earth, water and thunder start at the spawn marker; wind, below, starts at the
				// landing marker.
				m_EathPower.transform.position = CreatePoint.transform.position;

				//土生成
				m_EathPower.StartThis ();
				
				//クールタイム加算
				m_EathCoolTimeWork = m_EathCoolTime;

				break;
			case GodPowerManager.ElementType.Wind:

				if(m_WindCoolTimeWork > 0)
				{
					break;
				}

				Sound.Play (SE.FX_WIND, m_CreatePos);


				m_WindPower.transform.position = PowerPoint.transform.position;
				
				//風生成
				m_WindPower.StartThis ();


				//クールタイム加算
				m_WindCoolTimeWork = m_WindCoolTime;
				
				break;
			case GodPowerManager.ElementType.Water:
				
				if(m_WaterCoolTimeWork > 0)
				{
					break;
				}

				Sound.Play (SE.FX_RAIN, m_CreatePos);

				m_WaterPower.transform.position = CreatePoint.transform.position;
				
				//水生成
				m_WaterPower.StartThis ();
				
				//クールタイム加算
				m_WaterCoolTimeWork = m_WaterCoolTime;
				
				break;
			case GodPowerManager.ElementType.Thunder:

				if(m_ThunderCoolTimeWork > 0)
				{
					break;
				}

				Sound.Play (SE.FX_THUNDER, m_CreatePos);
				
				m_ThunderPower.transform.position = CreatePoint.transform.position;
				
				//雷生成
				m_ThunderPower.StartThis ();
				
				//クールタイム加算
				m_ThunderCoolTimeWork = m_ThunderCoolTime;

				break;
			}

			// Cleared even when nothing fired, so the next release needs a fresh held frame.
			m_CreateType = GodPowerManager.ElementType.None;
		}

		/// <summary>
		/// Zeroing the work timers makes every element usable at once.
		/// </summary>
		public void ResetThis()
		{
			m_CreateType = GodPowerManager.ElementType.None;
			
			//土生成間隔
			m_EathCoolTimeWork = 0;
			
			//風生成間隔
			m_WindCoolTimeWork = 0;
			
			//水生成間隔
			m_WaterCoolTimeWork = 0;
			
			//雷生成間隔
			m_ThunderCoolTimeWork = 0;
			 
			CreatePoint.SetActive(false);
			PowerPoint.SetActive(false);
			
			m_EathPower.EndThis ();
			m_WindPower.EndThis ();
			m_WaterPower.EndThis();
			m_ThunderPower.EndThis ();
		}
	}
}
