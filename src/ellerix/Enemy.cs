/*
 * Drives an enemy through a state machine of Wait, Usual and Dead states. Each Start state runs
 * its base step once and then advances to the plain state. Init, Stop, PlayStart and PlayDead only
 * set the state, and Update dispatches to the base-class step for it. When dying finishes, the
 * enemy resets and deactivates its GameObject.
 */
using UnityEngine;

namespace ellerix
{
	public class Enemy : CharacterObject
	{
		[SerializeField]
		protected InfoEnemy info;
		[SerializeField]
		protected CircleCollider2D enemyCollider;

		protected EnemyManager.EnemyType type = EnemyManager.EnemyType.None;

		private StateType state = StateType.None;
		public enum StateType
		{
			None = -1,

			WaitStart = 0,
			Wait,

			UsualStart,
			Usual,

			DeadStart,
			Dead,
		}

		public EnemyManager.EnemyType Type {
			get { return type; }
		}
		public InfoEnemy Info {
			get { return info; }
		}
		
		public virtual void Init( InfoEnemy newInfo )
		{
			// A null info leaves the enemy unchanged.
			if ( newInfo == null ) {
				return;
			}

			Reset();
			info = newInfo;
			transform.position = info.transform.position;
			Direction.Set( info.DirType, spriteObject );

			state = StateType.WaitStart;
		}
		
		public override void Stop()
		{
			state = StateType.WaitStart;
		}

		public override void PlayStart()
		{
			Reset();
			state = StateType.UsualStart;
		}
		
		public override void PlayDead() {
			state = StateType.DeadStart;
		}

		/// <summary>
		/// The cannon check, the switch check and IsDead all treat DeadStart and Dead alike, so an
		/// enemy counts as dead from the moment PlayDead is called.
		/// </summary>
		public override bool IsDeadForCannon() {
			return ( state == StateType.DeadStart || state == StateType.Dead );
		}
		
		public override bool IsSwitchTriggerOff() {
			return ( state == StateType.DeadStart || state == StateType.Dead );
		}
		
		public override bool IsDead() {
			return ( state == StateType.DeadStart || state == StateType.Dead );
		}

		protected override void Setup()
		{
			base.Setup();
		}

		protected override void Reset()
		{
			base.Reset();
			
			if ( info != null ) {
				Direction.Set( info.DirType, spriteObject );
			}
			
			// None matches no case in Update, so a reset enemy does nothing until a later call
			// sets a state.
			state = StateType.None;
		}
		
		/// <summary>
		/// Runs Setup and Reset once before the first frame and parks the enemy in WaitStart until
		/// PlayStart.
		/// </summary>
		private void Start()
		{
			Setup();
			Reset();

			state = StateType.WaitStart;
		}

		private void Update()
		{
			switch ( state ) {
			case StateType.WaitStart:	UpdateWaitStart();		break;
			case StateType.UsualStart:	UpdateUsualStart();		break;
			case StateType.Usual:		UpdateUsual();			break;
			case StateType.DeadStart:	UpdateDeadStart();		break;
			case StateType.Dead:		UpdateDead();			break;
			}
		}

		protected override void UpdateWaitStart()
		{
			base.UpdateWaitStart();
			state = StateType.Wait;
		}

		protected override void UpdateUsualStart()
		{
			base.UpdateUsualStart();
			state = StateType.Usual;
		}

		protected override void UpdateUsual()
		{
			base.UpdateUsual();
		}
		protected override void UpdateUsual_Collision()
		{
			base.UpdateUsual_Collision();
		}

		protected override bool UpdateUsual_Status()
		{
			return base.UpdateUsual_Status();
		}

		protected override void UpdateDeadStart()
		{
			base.UpdateDeadStart();
			state = StateType.Dead;
		}
		
		protected override void UpdateDead()
		{
			base.UpdateDead();
			
			// Reset clears the state to None before deactivation, so the enemy needs Init or
			// PlayStart again to act.
			if ( isUpdateDeadFinish ) {
				Reset();
				gameObject.SetActive( false );
			}
		}

		protected override void SetupColliders() {
			base.SetupColliders();
			enemyCollider = transform.FindChild( "EnemyCollider" ).GetComponent<CircleCollider2D>();
			colliderObject.Add( enemyCollider.gameObject );
		}

		/// <summary>
		/// Toggles the enemy collider along with the base ones.
		/// </summary>
		protected override void SetEnableColliders( bool enable ) {
			base.SetEnableColliders( enable );
			enemyCollider.enabled = enable;
		}

	}

}
