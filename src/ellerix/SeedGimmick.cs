/*
 * Controls a seed whose sprite moves between positions in response to god powers; when watered, it
 * passes its placement info to an ivy gimmick. Each frame, Update polls the god-power trigger
 * through the base-class methods, then runs GrowingPhase while in the Growing phase. GrowingPhase
 * lerps the seed's local position from start to end over growingTime scaled seconds and then
 * returns to Wait. Earth lowers an upright seed by 16 units, and the earth power leaving raises it
 * again. Thunder spawns smoke, and wind only plays a sound.
 */
using UnityEngine;

namespace ellerix
{
	public class SeedGimmick : Gimmick
	{
		/// <summary>
		/// シードギミックのフェイズEnum
		/// </summary>
		public enum Phase
		{
			Wait,
			Growing,
		}

		// フェイズ変数
		[SerializeField]
		private Phase phase;

		/// <summary>
		/// Duration of every Growing animation: sprouting, dropping and returning all use it.
		/// </summary>
		[SerializeField]
		[Header("成長時間")]
		private float growingTime = 0.5f;
		private Transform seed;
		private float timer;
		private OnTriggerEvents hitGodPower;
		private BoxCollider2D hitBox;
		private bool isVertical;
		private Vector3 defaultPos;
		/// <summary>
		/// Endpoints of the current Growing lerp, set by whichever handler starts it.
		/// </summary>
		private Vector3 start = Vector3.zero;
		private Vector3 end = Vector3.zero;
		private Vector3 defaultHitBoxSize = new Vector2(48, 48);

		protected override void Awake()
		{
			base.Awake();
			// ギミックのタイプを設定
			type      = GimmickManager.GimmickType.Seed;
			// Child lookups by path; Awake assumes both children exist.
			seed      = transform.FindChild("Sprite/Seed");
			hitGodPower = transform.FindChild("HitGodPowerCollider").GetComponent<OnTriggerEvents>();
			hitBox    = hitGodPower.GetComponent<BoxCollider2D>();
			// The seed's resting position, which Init restores.
			defaultPos = seed.transform.localPosition;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="info"></param>
		public override void Init( InfoGimmick info )
		{
			base.Init( info );

			transform.position = info.transform.position;
			transform.rotation = info.transform.rotation;

			// A seed with no z rotation counts as upright, and only upright seeds react to earth.
			if( info.transform.localEulerAngles.z != 0 )
			{
				isVertical = false;
			}
			else
			{
				isVertical = true;
			}

			// 現在のフェイズ設定
			phase = Phase.Wait;
			
			seed.transform.localPosition = defaultPos;
		}

		/// <summary>
		/// 成長した後
		/// </summary>
		/// <param name="newInfo"></param>
		public void SetGrow( InfoGimmick newInfo )
		{
			// Reuses Init with the new info, then resets the trigger box and starts the seed 64
			// units below and lifts it to the origin over growingTime.
			Init(newInfo);
			
			hitBox.size   = defaultHitBoxSize;
			hitBox.center = Vector2.zero;
			
			seed.localPosition = Vector3.zero - new Vector3(0, 64, 0);

			start = seed.localPosition;
			end   = Vector3.zero;
			
			timer = 0;
			phase = Phase.Growing;
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		void Update()
		{

			// The trigger is polled here each frame rather than by Unity trigger callbacks on this
			// object.
			OnTriggerEnterGodPower( hitGodPower );
			OnTriggerExitGodPower( hitGodPower );

			switch( phase )
			{

				//-----
				// 待機
				//-----
				case Phase.Wait:
					break;

				//------
				// 成長
				//------
				case Phase.Growing:
					GrowingPhase();
					break;
			}
		}


		/// <summary>
		/// 成長フェイズ
		/// </summary>
		private void GrowingPhase()
		{
			timer += Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			// Vector3.Lerp clamps the factor, so overshooting past growingTime stays at end; e.g.
			// at 0.25 of 0.5 seconds the seed is halfway.
			seed.transform.localPosition = Vector3.Lerp(start, end, timer/growingTime);
			// The seed snaps exactly onto end before returning to Wait.
			if( growingTime < timer )
			{
				timer = 0;
				seed.transform.localPosition = end;
				phase = Phase.Wait;
			}
		}

		/// <summary>
		/// ツルを生成する
		/// </summary>
		private void CreateIvy()
		{
			// If the manager returns no ivy, nothing happens and the seed stays.
			var ivy = SingletonMonoBehaviour<GimmickManager>.Instance.GetByType( GimmickManager.GimmickType.Ivy ) as IvyGimmick;

			if( ivy == null )
			{
				return;
			}

			// Passes this seed's own info to the ivy, then resets this gimmick.
			ivy.SetGrow( info );
			Reset();
		}

		protected override void OnTriggerEnterGodPowerWater( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			Sound.Play(SE.SEED_GROW, transform.position);
			CreateIvy();
		}

		protected override void OnTriggerEnterGodPowerEarth( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			// Earth drops the seed to 16 units below its rest position.
			if(isVertical)
			{
				// SEを鳴らして
				Sound.Play(SE.SEED_HIT, transform.position);
				
				// タネを落とす
				start = seed.transform.localPosition;
				end   = defaultPos - new Vector3(0, 16, 0);
				timer = 0;
				phase = Phase.Growing;
			}
			else
			{
				// SEを鳴らして
				Sound.Play(SE.SEED_SWAY, transform.position);
			}
			
		}

		protected override void OnTriggerEnterGodPowerThunder( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			// Loads and spawns the smoke prefab from Resources each time thunder enters.
			GameObject smoke = Instantiate(Resources.Load("ellerix/Prefabs/Effect/Gimmick/SmallSmoke")) as GameObject;
			smoke.transform.position = transform.position;
			Sound.Play(SE.SEED_SMOKE, transform.position);
		}

		protected override void OnTriggerEnterGodPowerWind( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			// SEを鳴らして
			Sound.Play(SE.SEED_SWAY, transform.position);
		}

		protected override void OnTriggerExitGodPowerEarth( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			// Moves back from wherever the seed currently is to its rest position.
			if(isVertical)
			{
				// タネをもとに戻す
				start = seed.transform.localPosition;
				end   = defaultPos;
				timer = 0;
				phase = Phase.Growing;
			}
		}
	}
}//namespace ellerix
