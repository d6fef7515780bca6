/*
 * Runs a cannon that takes in players, enemies and earth powers and fires them out one at a time.
 * After PlayStart it waits for triggers, and the first object to enter starts the vacuum
 * animation. Each launch then fires the most recently added object, unless a rock sits too close
 * in the firing direction. When mounted on a MobileGimmick, it holds each launch until that
 * gimmick is in Wait. Once no objects remain, it cools down and returns to Wait, clearing its
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
	public class CannonGimmick : Gimmick
	{
		public enum Phase
		{
			Idle,

			Wait,

			Vacuum,			// 吸い込み
			DelayLaunch,	// 発射までのディレイ
			Launch,			// 発射
			Cool,			// 冷却
		}
		[SerializeField]
		private Phase phase;
		public Phase GimmickPhase {
			get { return phase; }
		}

		private OnTriggerEvents hitGodPower;
		private OnTriggerEvents hitPlayer;
		private OnTriggerEvents hitEnemy;
		private BoxCollider2D stageCol;
		private Animator cannonAnim;
		private float timer;
		private int layerMaskRock;

		private DirectionType dirType = DirectionType.None;
		public DirectionType DirType {
			get { return dirType; }
		}
		private Vector2 rayDir = Vector2.right;

		[SerializeField, Header( "吸い込む演出時間" )]
		private float vacuumTime = 1.0f;
		[SerializeField, Header( "発行する演出時間" )]
		private float launchTime = 1.0f;
		[SerializeField, Header( "発行した後の待ち時間" )]
		private float coolTime = 2.0f;
		/// <summary>
		/// Objects inside the cannon, in entry order; the last one is fired first.
		/// </summary>
		private List<ICannon> bulletObjects = new List<ICannon>();
		
		private MobileGimmick mobileGimmick;

		protected override void Awake()
		{
			base.Awake();
			type = GimmickManager.GimmickType.Cannon;

			cannonAnim = GetComponentInChildren<Animator>();
			stageCol = transform.FindChild( "StageCollider" ).GetComponent<BoxCollider2D>();

			hitGodPower = transform.FindChild( "HitGodPowerCollider" ).GetComponent<OnTriggerEvents>();
			hitPlayer = transform.FindChild( "HitPlayerCollider" ).GetComponent<OnTriggerEvents>();
			hitEnemy = transform.FindChild( "HitEnemyCollider" ).GetComponent<OnTriggerEvents>();
		}

		private void Start()
		{
			layerMaskRock = LayerManager.Instance.getLayerMask( new string[]{ "Rock" } );
		}

		public override void Init( InfoGimmick info )
		{
			base.Init( info );
			dirType = info.Param.CannonType;
			switch( dirType ) {
			case DirectionType.Right:	rayDir = Vector2.right;			break;
			case DirectionType.Left:	rayDir = -Vector2.right;		break;
			}
			
			bulletObjects.Clear();
			mobileGimmick = null;
			
			stageCol.enabled = false;
			cannonAnim.Play( "Idle" );
			phase = Phase.Idle;
		}
		public override void PlayStart()
		{
			base.PlayStart();
			SetWait();
		}
		public override void SetMobile( MobileGimmick mobile )
		{
			mobileGimmick = mobile;
		}

		/// <summary>
		/// Reports busy only while firing; every other phase counts as available.
		/// </summary>
		public override bool IsAvailable()
		{
			return phase != Phase.Launch;
		}
			
		private void Update()
		{
			switch ( phase ) {
			case Phase.Idle:		break;
			case Phase.Wait:		WaitPhase();			break;
			case Phase.Vacuum:		VacuumPhase();			break;
			case Phase.DelayLaunch:	DelayLaunchPhase();		break;
			case Phase.Launch:		LaunchPhase();			break;
			case Phase.Cool:		CoolPhase();			break;
			}
		}

		private void SetWait()
		{
			stageCol.enabled = false;
			bulletObjects.Clear();
			phase = Phase.Wait;
		}
		/// <summary>
		/// Triggers are only polled here, so objects reach the cannon only while it waits. Entries
		/// after the first in the same poll still join the list.
		/// </summary>
		private void WaitPhase()
		{
			OnTriggerEnterGodPower( hitGodPower );
			OnTriggerEnterPlayer( hitPlayer );
			OnTriggerEnterEnemy( hitEnemy );
		}

		private void SetVacuum()
		{
			Sound.Play( SE.CANNON_VACUUM, transform.position );
			stageCol.enabled = true;
			cannonAnim.Play( "Vacuum" );
			
			timer = 0;
			phase = Phase.Vacuum;
		}
		private void VacuumPhase()
		{
			timer += Time.deltaTime * TimeManager.Instance.TimeScale;

			GameObjectUtil.SetAnimatorSpeed( cannonAnim, 1.0f, true );

			// A mounted cannon goes through DelayLaunch first, which holds until the MobileGimmick
			// is in Wait.
			if ( timer >= vacuumTime ) {
				if ( mobileGimmick != null ) {
					phase = Phase.DelayLaunch;
				} else {
					SetLaunch();
				}
			}
		}
		private void DelayLaunchPhase()
		{
			// Uses mobileGimmick directly; every path into DelayLaunch is taken only when it is
			// non-null.
			if ( mobileGimmick.GimmickPhase == MobileGimmick.Phase.Wait ) {
				SetLaunch();
			}
		}

		private void SetLaunch()
		{
			Sound.Play( SE.CANNON_SWING, transform.position );
			cannonAnim.Play( "Launch" );

			timer = 0;
			phase = Phase.Launch;
		}
		private void LaunchPhase()
		{
			timer += Time.deltaTime * TimeManager.Instance.TimeScale;

			GameObjectUtil.SetAnimatorSpeed( cannonAnim, 1.0f, true );

			if ( timer >= launchTime ) {
				
				CheckProjection();
			}
		}

		private void CheckProjection()
		{
			Vector2 startPos = new Vector2( transform.position.x, transform.position.y );
			// Casts toward the firing side against the Rock layer only; the mask is built in
			// Start.
			PhysicsManager.HitStageInfo hitInfo = PhysicsManager.Instance.GetStageHitInfo( startPos, rayDir, Direction2.GetVector2( dirType ), layerMaskRock );
			if ( hitInfo.IsHit && PhysicsManager.IsHitLength( startPos, hitInfo.Ray.point, Constant.GRID_PX ) ) {
				// 岩の隙間が狭く、発射に失敗した場合
				Sound.Play( SE.CANNON_SHOT_BLOCKED, transform.position );
				
				// A blocked shot keeps all objects and retries. SetLaunch restarts the animation
				// and timer, so the check repeats after each launchTime until the way clears.
				if ( mobileGimmick != null ) {
					phase = Phase.DelayLaunch;
				} else {
					SetLaunch();
				}

				return;
			} else {
				int last = bulletObjects.Count - 1;
				Shot( bulletObjects[last] );
			}
		}

		private void Shot( ICannon bullet )
		{
			// A dead object is dropped without smoke or sound, and the next one is tried.
			if ( bullet.IsDeadForCannon() ) {
				// 弾が亡くなっている場合はスキップ
				bulletObjects.Remove( bullet );
				CheckNextBullet();
				return;
			}

			Sound.Play( SE.CANNON_SHOT, transform.position );

			// Smoke is loaded from Resources on every shot and placed at the cannon's position and
			// rotation.
			GameObject smoke = Instantiate( Resources.Load( "ellerix/Prefabs/Effect/Gimmick/CannonSmoke" ) ) as GameObject;
			smoke.transform.position = transform.position;
			smoke.transform.eulerAngles = transform.eulerAngles;

			bullet.OutCannon();
			bulletObjects.Remove( bullet );
			CheckNextBullet();
		}

		private void CheckNextBullet()
		{
			// Each remaining object gets its own launch cycle.
			if ( bulletObjects.Count <= 0 ) {
				// 掴んでいる人がいない場合はリセット
				SetCool();
			} else {
				if ( mobileGimmick != null ) {
					phase = Phase.DelayLaunch;
				} else {
					SetLaunch();
				}
			}
		}


		private void SetCool()
		{
			timer = 0;
			phase = Phase.Cool;
		}
		private void CoolPhase()
		{
			timer += Time.deltaTime * TimeManager.Instance.TimeScale;

			if ( timer >= coolTime ) {
				// SetWait disables the stage collider and clears the list, so the next entry
				// starts a fresh vacuum.
				SetWait();
			}
		}

		protected override void OnTriggerEnterPlayer( OnTriggerEvents triggerEvent, Player player )
		{
			if ( player.IsDeadForCannon() ) {
				// 大砲の中で死んでいる
				return;
			}

			foreach ( var obj in bulletObjects ) {
				if ( obj == player ) {
					// 既に登録済み
					return;
				}
			}
			// InCannon is told before the object is listed. The vacuum starts only for the first
			// entry; later ones just queue.
			player.InCannon( this );
			bulletObjects.Add( player );

			if ( bulletObjects.Count == 1 ) {
				SetVacuum();
			}
		}

		protected override void OnTriggerEnterEnemy( OnTriggerEvents triggerEvent, Enemy enemy )
		{
			if ( enemy.IsDeadForCannon() ) {
				// 大砲の中で死んでいる
				return;
			}

			foreach ( var obj in bulletObjects ) {
				if ( obj == enemy ) {
					// 既に登録済み
					return;
				}
			}
			enemy.InCannon( this );
			bulletObjects.Add( enemy );

			if ( bulletObjects.Count == 1 ) {
				SetVacuum();
			}
		}

		protected override void OnTriggerEnterGodPowerEarth( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			EarthPower earthPower = godPower.GetComponent<EarthPower>();

			if ( earthPower.IsDeadForCannon() ) {
				// 大砲の中で死んでいる
				return;
			}

			foreach ( var obj in bulletObjects ) {
				if ( obj == godPower ) {
					// 既に登録済み
					return;
				}
			}
			earthPower.InCannon( this );
			bulletObjects.Add( earthPower );

			if ( bulletObjects.Count == 1 ) {
				SetVacuum();
			}
		}
	}
}
