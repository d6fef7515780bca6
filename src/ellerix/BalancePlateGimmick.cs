/*
 * Acts as one pan of a balance. It sums the mass of the players, enemies and earth powers resting
 * on it and moves vertically between a bottom, a default and a top position. Each frame, Update
 * advances any running move and polls the trigger objects. An entering object adds its mass and
 * asks the parent BalanceSetGimmick to compare both pans. A leaving object subtracts its mass and
 * makes the set stop both pans and compare again. The set then calls StartMoveDown or StartMoveUp,
 * which choose the endpoints and phase that Update drives.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
	public class BalancePlateGimmick : Gimmick
	{
		public enum Phase
		{
			Wait,
			Balancing,
			MovingUp,
			MovingDown,
		}
		[SerializeField]
		private Phase phase;
		public Phase GimmickPhase {
			get { return phase; }
			set { phase = value; }
		}

		private BalanceSetGimmick parentSet;

		/// <summary>
		/// Set in Init from the placement info: default is where the plate was placed, and bottom
		/// and top lie BalanceBottomRange and BalanceTopRange grid cells below and above it.
		/// </summary>
		private Vector3 defaultPos = Vector3.zero;
		private Vector3 bottomPos = Vector3.zero;
		private Vector3 topPos = Vector3.zero;

		[SerializeField, Header( "1マス動く時間" )]
		private float movingTime = 0.25f;
		/// <summary>
		/// timer counts scaled seconds since the move began, and start and end are the move's
		/// endpoints. movingTimeScaler ends up holding the move's total duration in seconds, not a
		/// factor.
		/// </summary>
		private float timer;
		private Vector2 start = Vector2.zero;
		private Vector2 end = Vector2.zero;
		private float movingTimeScaler = 1;

		private OnTriggerEvents hitGodPower;
		private OnTriggerEvents hitEnterPlayer;
		private OnTriggerEvents hitExitPlayer;
		private OnTriggerEvents hitEnterEnemy;
		private OnTriggerEvents hitExitEnemy;
		/// <summary>
		/// Objects now counted on the plate; nowMass is the sum of their GetMass values, floored at
		/// 0 on exit.
		/// </summary>
		private List<IMass> triggerObjects = new List<IMass>();

		[SerializeField, Header( "今の重さ" )]
		private int nowMass;
		public int NowMass {
			get { return nowMass; }
		}

		protected override void Awake()
		{
			base.Awake();
			type = GimmickManager.GimmickType.BalancePlate;
			parentSet = GetComponentInParent<BalanceSetGimmick>();

			// ワイヤー
			Transform wireRoot = transform.FindChild( "Sprite/Wire" );
			// Stacks ten copies of the wire sprite above the original at 64-unit steps, reaching
			// 64 to 640 units above it.
			for ( int i = 0; i < 10; ++i ) {
				GameObject copy = Instantiate( wireRoot.gameObject ) as GameObject;
				copy.transform.SetParent( wireRoot.parent );
				copy.transform.localPosition = new Vector3( 0, wireRoot.localPosition.y + 64f * ( i + 1 ), 0 );
			}

			hitGodPower = transform.FindChild( "HitGodPowerCollider" ).GetComponent<OnTriggerEvents>();
			hitEnterPlayer = transform.FindChild( "HitEnterPlayerCollider" ).GetComponent<OnTriggerEvents>();
			hitEnterEnemy = transform.FindChild( "HitEnterEnemyCollider" ).GetComponent<OnTriggerEvents>();
			hitExitPlayer = transform.FindChild( "HitExitPlayerCollider" ).GetComponent<OnTriggerEvents>();
			hitExitEnemy = transform.FindChild( "HitExitEnemyCollider" ).GetComponent<OnTriggerEvents>();
		}

		public override void Init( InfoGimmick info )
		{
			base.Init( info );

			defaultPos = info.transform.position;
			bottomPos = defaultPos - new Vector3( 0, info.Param.BalanceBottomRange * Constant.GRID_PX, 0 );
			topPos = defaultPos + new Vector3( 0, info.Param.BalanceTopRange * Constant.GRID_PX, 0 );
			
			nowMass = 0;
			triggerObjects.Clear();
			
			phase = Phase.Wait;
		}

		private void Update()
		{
			switch ( phase ) {
			case Phase.Wait:		break;
			case Phase.Balancing:	MovingPhase();	break;
			case Phase.MovingUp:	MovingPhase();	break;
			case Phase.MovingDown:	MovingPhase();	break;
			}

			// Triggers are polled every frame whatever the phase, so mass keeps updating while the
			// plate moves.
			OnTriggerEnterGodPower( hitGodPower );
			OnTriggerEnterPlayer( hitEnterPlayer );
			OnTriggerEnterEnemy( hitEnterEnemy );
			OnTriggerExitGodPower( hitGodPower );
			OnTriggerExitPlayer( hitExitPlayer );
			OnTriggerExitEnemy( hitExitEnemy );
		}

		public void StartMoveUp()
		{
			start = new Vector2( transform.position.x, transform.position.y );
			end = topPos;
			timer = 0;
			movingTimeScaler = 1;
			// Duration becomes cells to travel times movingTime. With TopRange 2, starting from
			// default: 2 cells / 2 cells * 2 = 2, then * 0.25 s = 0.5 s. Starting from a bottom 1
			// cell below gives 3 and 0.75 s. The range check avoids dividing by zero; with no
			// range or no distance, the move lasts one movingTime.
			if ( Mathf.Abs( end.y - start.y ) > 0 && info.Param.BalanceTopRange > 0 ) {
				// 移動のスケール調整
				movingTimeScaler = Mathf.Abs( end.y - start.y ) / Mathf.Abs( end.y - defaultPos.y ) * info.Param.BalanceTopRange;
			}
			movingTimeScaler *= movingTime;
			phase = Phase.MovingUp;
		}
		public void StartMoveDown()
		{
			start = new Vector2( transform.position.x, transform.position.y );
			end = bottomPos;
			timer = 0;
			movingTimeScaler = 1;
			// Same duration rule as StartMoveUp, measured against the bottom range.
			if ( Mathf.Abs( end.y - start.y ) > 0 && info.Param.BalanceBottomRange > 0 ) {
				// 移動のスケール調整
				movingTimeScaler = Mathf.Abs( end.y - start.y ) / Mathf.Abs( end.y - defaultPos.y ) * info.Param.BalanceBottomRange;
			}
			movingTimeScaler *= movingTime;
			phase = Phase.MovingDown;
		}
		public void Balance()
		{
			start = new Vector2( transform.position.x, transform.position.y );
			end = defaultPos;
			timer = 0;
			// Returning to the default position always takes one movingTime, however far away the
			// plate is.
			movingTimeScaler = movingTime * 1f;
			phase = Phase.Balancing;
		}

		private void MovingPhase()
		{
			timer += Time.deltaTime * TimeManager.Instance.TimeScale;

			// Vector2.Lerp clamps the fraction to 0..1, so after the duration the target stays at
			// end. The phase returns to Wait once the transform sits exactly on end.
			rigidbody2D.MovePosition( Vector2.Lerp( start, end, timer / movingTimeScaler ) );

			// 移動終了判定
			if ( transform.position.x == end.x && transform.position.y == end.y ) {
				timer = 0;
				rigidbody2D.MovePosition( end );
				phase = Phase.Wait;
			}
		}
	
		protected override void OnTriggerEnterPlayer( OnTriggerEvents triggerEvent, Player player )
		{
			foreach ( var obj in triggerObjects ) {
				if ( obj == player ) {
					// 既に登録済み
					return;
				}
			}
			triggerObjects.Add( player );
			nowMass += player.GetMass();

			parentSet.CheckBalance();
		}
		protected override void OnTriggerEnterEnemy( OnTriggerEvents triggerEvent, Enemy enemy )
		{
			foreach ( var obj in triggerObjects ) {
				if ( obj == enemy ) {
					// 既に登録済み
					return;
				}
			}
			triggerObjects.Add( enemy );
			nowMass += enemy.GetMass();

			parentSet.CheckBalance();
		}
		protected override void OnTriggerEnterGodPowerEarth( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			foreach ( var obj in triggerObjects ) {
				if ( obj == godPower ) {
					// 既に登録済み
					return;
				}
			}
			// ガシャーン連打しすぎると爆音になるので注意
			Sound.Play( SE.METAL_ROCK_HIT, transform.position);
			triggerObjects.Add( godPower.GetComponent<EarthPower>() );
			nowMass += godPower.GetComponent<EarthPower>().GetMass();

			parentSet.CheckBalance();
		}

		protected override void OnTriggerExitPlayer( OnTriggerEvents triggerEvent, Player player )
		{
			// Remove is false for an object never counted, so mass changes only for registered
			// ones. The parent still stops both plates and rechecks; equal masses then leave them
			// standing where they stopped.
			if ( triggerObjects.Remove( player ) ) {
				nowMass -= player.GetMass();

				if ( nowMass < 0 ) {
					nowMass = 0;
				}
			}

			parentSet.StopPlates();
		}
		protected override void OnTriggerExitEnemy( OnTriggerEvents triggerEvent, Enemy enemy )
		{
			if ( triggerObjects.Remove( enemy ) ) {
				nowMass -= enemy.GetMass();

				if ( nowMass < 0 ) {
					nowMass = 0;
				}
			}

			parentSet.StopPlates();
		}
		protected override void OnTriggerExitGodPowerEarth( OnTriggerEvents triggerEvent, BaseGodPower godPower )
		{
			if ( triggerObjects.Remove( godPower.GetComponent<EarthPower>() ) ) {
				nowMass -= godPower.GetComponent<EarthPower>().GetMass();

				if ( nowMass < 0 ) {
					nowMass = 0;
				}
			}

			parentSet.StopPlates();
		}
	}
}
