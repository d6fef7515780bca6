/*
 * Drives a 2D character that walks along stage geometry and reacts to god powers (wind, thunder,
 * water, earth) and to gimmicks such as cannons, ivy, balance plates, fire and Toge. Each usual
 * update first casts rays at the stage and polls the trigger and collision event holders, which
 * set bits in one shared BitStatus. The MainProc steps then read those bits and the Timers
 * dictionary to build a target Velocity, and FixedVelocity hands it to the Rigidbody2D either at
 * once or blended. Timers has no entries until ResetTimer runs, so Reset, UpdateWaitStart or
 * UpdateUsualStart must come before any update that reads it. The target velocity and every timer
 * are scaled by the TimeManager's TimeScale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// Implements ICannon through InCannon and OutCannon, IMass through GetMass, and ISwitchTrigger
	/// through IsSwitchTriggerOff. Stop, PlayStart and PlayDead are empty hooks for subclasses, and
	/// PlayDead is what UpdateUsual calls once the OnDead bit is seen.
	/// </summary>
	public class CharacterObject : BaseObject, ICannon, IMass, ISwitchTrigger
	{
		// -----------------
		// Template Method

		public enum EffectType
		{
			/// <summary>
			/// SetupFx here adds only this key, so GetFx and IsActiveFx work only for Numb unless a
			/// subclass adds more.
			/// </summary>
			Numb,

			/// <summary>
			/// _Max only marks the count and has no effect object.
			/// </summary>
			_Max
		}

		/// <summary>
		/// Every member is a distinct single bit, so any set of them can be held at once. The three
		/// cannon bits and the three wind phase bits each mark one step of a sequence, and the code
		/// moves from one step to the next with OnOff or paired On and Off calls.
		/// </summary>
		public enum StatusType
		{
			None = 0x00,
			OnGround = 0x01,
			OnAirEnter = 0x02,
			OnHitWall = 0x04,
			OnDead = 0x08,
			OnGodPowerWindInvalid = 0x10,
			OnGodPowerWindRise = 0x20,
			OnGodPowerWindHoverring = 0x40,
			OnGodPowerWindFall = 0x80,
			OnGodPowerThunder = 0x100,
			OnGrowIvy = 0x200,
			OnHitStage = 0x400,
			OnCannonIn = 0x800,
			OnCannonStay = 0x1000,
			OnCannonOut = 0x2000,
			OnGodPowerWater = 0x4000,
			OnBalancePlate = 0x8000,
		}

		/// <summary>
		/// Each entry keys a float in Timers. ResetTimer zeroes all but _Max, which gives the eight
		/// entries the dictionary is sized for.
		/// </summary>
		public enum TimerType
		{
			State,
			GodPowerWind,
			GodPowerThunder,
			GodPowerWater,
			Reverse,
			LerpVelocity,
			VisualSway,
			Cannon,

			_Max
		}

		/// <summary>
		/// Facing of the character. Reverse flips it together with the sprite, and its vector picks
		/// the side used for the wall ray and the sign of the walk speed.
		/// </summary>
		private readonly Direction2 direction = new Direction2();
		private readonly BitStatus<StatusType> status = new BitStatus<StatusType>();
		/// <summary>
		/// Holds no keys until ResetTimer runs, and any indexer read before that throws
		/// KeyNotFoundException.
		/// </summary>
		protected readonly Dictionary<TimerType,float> Timers = new Dictionary<TimerType, float>(8);
		/// <summary>
		/// Target velocity in unscaled units. Velocity2D multiplies it by TimeScale before
		/// FixedVelocity hands it to the rigidbody.
		/// </summary>
		protected Vector3 Velocity = Vector2.zero;

		/// <summary>
		/// The three event holders are found by child name in SetupColliders and polled during each
		/// usual update.
		/// </summary>
		protected OnTriggerEvents hitGimmickEvent;
		protected OnTriggerEvents hitGodPowerEvent;
		protected OnCollisionEvents hitStageEvent;

		/// <summary>
		/// The game objects of the three event holders, switched active by SetEnableColliders.
		/// SetupColliders adds to this list without clearing it, so a second call would list each
		/// object twice.
		/// </summary>
		protected List<GameObject> colliderObject = new List<GameObject>();
		
		private PhysicsSettings physicsSettings;
		/// <summary>
		/// Parent created by SetupFx under this object to hold the effect instances, so they move
		/// with the character.
		/// </summary>
		private GameObject effectsFolder;
		private readonly Dictionary<EffectType,GameObject> effects = new Dictionary<EffectType, GameObject>();
		/// <summary>
		/// Wing animator whose speed thunder and wind raise; ResetAnimSpeedWing,
		/// Release_GodPowerThunder and each usual update put it back to 1.
		/// </summary>
		protected Animator animatorWing;
		
		/// <summary>
		/// Child named Sprite. Sway and shake move it locally, so the root transform and its
		/// physics stay where they are.
		/// </summary>
		protected GameObject spriteObject;
		/// <summary>
		/// Amplitude of the ground bob in local units. With the default 8 the sprite moves between
		/// -8 and +8 on y.
		/// </summary>
		[SerializeField]
		private float visualSwayWidth = 8.0f;
		/// <summary>
		/// Angular rate fed straight into Sin. With the default 4, one full bob takes 2π/4, about
		/// 1.57 seconds of scaled time.
		/// </summary>
		[SerializeField]
		private float visualSwayCycle = 4.0f;
		
		/// <summary>
		/// Returned by GetMass for IMass and defaults to 1.
		/// </summary>
		[SerializeField]
		private int mass = 1;
		
		/// <summary>
		/// UpdateDead sets this once its timer passes one second, and UpdateDeadStart clears it.
		/// </summary>
		protected bool isUpdateDeadFinish;
		
		/// <summary>
		/// Bit mask of the Rock, Stage and Mobile layers, built in SetupLayerMask and passed to
		/// every stage cast.
		/// </summary>
		private int layerMaskStage;

		//途中でawappingしても良い基準値
		[SerializeField]
		protected float GroundBias;

		//完全に飲まれたと判定する基準値
		[SerializeField]
		protected float WallBias;

		//押しつぶされていると判定する距離
		[SerializeField]
		protected float PressBias;
		
		/// <summary>
		/// Latest stage hit for each direction, refilled by RaycastStage at the start of each usual
		/// update. Reading a direction before the first raycast throws.
		/// </summary>
		private readonly Dictionary<DirectionType,PhysicsManager.HitStageInfo> hitRays = new Dictionary<DirectionType, PhysicsManager.HitStageInfo>();
		/// <summary>
		/// Slope of the ground under the character. It changes only while grounded, so in the air
		/// it keeps the last ground slope.
		/// </summary>
		protected Vector2 SlopeVector2D = Vector2.zero;

		/// <summary>
		/// The ivy currently held. It is set only on entering a growing ivy near its stem, and
		/// cleared on leaving that same ivy or in Reset.
		/// </summary>
		private IvyGimmick gimmickIvy;
		protected BalancePlateGimmick gimmickBalancePlate;
		/// <summary>
		/// The cannon that swallowed the character. OutCannon uses its position and direction, then
		/// clears it.
		/// </summary>
		protected CannonGimmick gimmickCannon;
		/// <summary>
		/// Position when the wind rise began, used to cap the rise height.
		/// </summary>
		protected Vector3 windStartPos = Vector3.zero;

		public bool _IsDrawOnGUI;

		public virtual void Stop()
		{
			
		}
		
		// Use this for initialization
		public virtual void PlayStart()
		{
		
		}

		public virtual void PlayDead()
		{
			
		}

		/// <summary>
		/// Always false here; subclasses may override it.
		/// </summary>
		public virtual bool IsSwitchTriggerOff()
		{
			return false;
		}

		/// <summary>
		/// Starts the cannon sequence. It records the cannon and sets OnCannonIn so MainProc_Cannon
		/// starts shrinking the character toward it. It turns off all three colliders so nothing
		/// triggers while inside, and ends a running thunder stun so the stun does not hold the
		/// character.
		/// </summary>
		public virtual void InCannon( CannonGimmick cannon )
		{
			gimmickCannon = cannon;
			Status.On( StatusType.OnCannonIn );
			ClearColliders();
			
			SetEnableColliders( false );

			if(Status.IsStatus(StatusType.OnGodPowerThunder))
			{
				Release_GodPowerThunder();
			}
		}

		/// <summary>
		/// Does nothing when no cannon is held, so a second call has no effect. Otherwise it calls
		/// OnOff with OnCannonOut first and OnCannonStay second and turns the colliders back on. It
		/// faces the cannon's direction, restores full scale after the shrink, and places the
		/// character one grid step out from the cannon along that direction while keeping its own
		/// z.
		/// </summary>
		public virtual void OutCannon()
		{
			if(gimmickCannon == null)
			{
				return;
			}
			Status.OnOff(StatusType.OnCannonOut,StatusType.OnCannonStay);

			SetEnableColliders( true );

			Direction.Set(gimmickCannon.DirType,spriteObject);

			transform.localScale = Vector3.one;
			Vector3 move = gimmickCannon.transform.position + Direction2.GetVector(gimmickCannon.DirType) * Constant.GRID_PX;
			transform.position = new Vector3(move.x,move.y,transform.position.z);
			gimmickCannon = null;
		}

		/// <summary>
		/// IMass value; subclasses may override it.
		/// </summary>
		public virtual int GetMass()
		{
			return mass;
		}

		public virtual bool IsDeadForCannon()
		{
			return false;
		}
		
		public virtual bool IsDead()
		{
			return false;
		}

		/// <summary>
		/// Unity physics callback. The speed cap is skipped while any cannon bit is set, which lets
		/// the 1.7 times boost in MainProc_Cannon go above CannonSpeed.
		/// </summary>
		void FixedUpdate()
		{
			if(IsDuringCannon)
			{
				return;
			}

			// Caps speed at CannonSpeed scaled by time. The threshold is max*max, compared with the
			// squared speed; at TimeScale 0.5 and CannonSpeed 10 speeds above 5 clamp to 5.
			float maxSqrMagnitude = CannonSpeed * CannonSpeed * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			float max = CannonSpeed * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

			if(maxSqrMagnitude < rigidbody2D.velocity.sqrMagnitude)
			{
				rigidbody2D.velocity = rigidbody2D.velocity.normalized * max;
			}
		}
		
		// -------
		// setup

		protected virtual void Setup()
		{
			// SetupFx comes before anything that shows or hides effects, and SetupPhysicsSettings
			// before anything that reads Speed, Gravity or the other parameters.
			SetupFx();
			SetupLayerMask();
			SetupPhysicsSettings();
			SetupColliders();
			SetupVisual();
		}
		
		// -------
		// reset
		
		protected virtual void Reset()
		{
			// Returns the transform to upright and full size, since the dead and cannon sequences
			// shrink it and the rotation step tilts it. It then clears the bits, hides effects,
			// zeroes the timers and drops every held gimmick.
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			Status.Reset();
			ResetFx();
			ResetTimer();
			gimmickIvy = null;
			gimmickCannon = null;
			gimmickBalancePlate = null;
		}

		// ------------
		// status
		
		public Direction2 Direction
		{
			get
			{
				return direction;
			}
		}
		
		/// <summary>
		/// Protected, so only this class and subclasses read or change the bits; every decision
		/// below goes through it.
		/// </summary>
		protected BitStatus<StatusType> Status
		{
			get
			{
				return status;
			}
		}

		/// <summary>
		/// True in any of the three wind phases. OnGodPowerWindInvalid alone does not count.
		/// </summary>
		protected bool IsDuringWindPower
		{
			get
			{
				return Status.IsEither(
					StatusType.OnGodPowerWindRise, 
					StatusType.OnGodPowerWindHoverring, 
					StatusType.OnGodPowerWindFall);
			}
		}

		protected bool IsDuringThunderPower
		{
			get
			{
				return Status.IsEither(StatusType.OnGodPowerThunder);
			}
		}
		protected bool IsDuringWaterPower
		{
			get
			{
				return Status.IsEither(StatusType.OnGodPowerWater);
			}
		}

		/// <summary>
		/// True for the whole cannon sequence, from being pulled in until OnCannonOut is turned
		/// off.
		/// </summary>
		protected bool IsDuringCannon
		{
			get
			{
				return Status.IsEither(StatusType.OnCannonIn,StatusType.OnCannonOut,StatusType.OnCannonStay);
			}
		}
		
		/// <summary>
		/// Read by UpdateUsual_Status, which flips the direction when it holds, and by
		/// MainProc_GodPowerWater, which ends the water effect on the same condition. Never true
		/// during a cannon sequence or while held by a growing ivy.
		/// </summary>
		protected virtual bool IsFitReverseConditions
		{
			/// 反転させる条件が合ってるか
			get
			{
				if(IsDuringCannon)
				{
					return false;
				}

				if(gimmickIvy != null && gimmickIvy.GimmickPhase == IvyGimmick.Phase.Growing) return false;
				
				return Status.IsStatus(StatusType.OnGround, StatusType.OnHitWall);
			}
		}

		protected void ResetTimer()
		{
			// Enum.GetValues lists every member, so _Max is left out by comparing values rather
			// than by position.
			foreach (TimerType timerType in Enum.GetValues(typeof(TimerType)))
			{
				if (timerType != TimerType._Max)
				{
					Timers[timerType] = 0;
				}
			}
		}

		// ----------
		// Velocity
		
		protected Vector2 Velocity2D
		{
			get
			{
				// Scales by TimeScale, so at 0.5 the rigidbody moves at half the target speed.
				return new Vector2(Velocity.x, Velocity.y)
					* SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			}
		}
		
		/// <summary>
		/// 基本速度取得(向き考慮済み)
		/// </summary>
		protected float CalcBaseMoveSpeed(float decay = 1.0f)
		{
			// Example: Speed 100 with decay 0.5 gives 50, or -50 when facing left.
			float base_speed = Speed * decay;
			if(Direction.IsLeft)
			{
				base_speed *= -1;
			}
			return base_speed;
		}

		protected Vector3 GetGravityVelocity()
		{
			// Gravity is used directly as the signed y speed, so its sign in the settings decides
			// which way the character falls.
			return Vector3.up * Gravity;
		}
		
		protected Vector3 GetOnGroundVelocity()
		{
			// Walks along the stored slope. Facing left uses SlopeVector as it is, facing right
			// uses its negation, and either is scaled by Speed.
			Vector3 slope = Direction.IsLeft ? SlopeVector : -SlopeVector;
			return slope * Speed;
		}

		protected virtual void FixedVelocity()
		{
			// While the LerpVelocity timer is above zero, the rigidbody velocity eases toward the
			// target by LerpVelocityRate times DeltaTime per call. Rate 5 at a step of 0.02 closes
			// one tenth of the gap. Once the timer runs out, the target is applied at once.
			if(0.0f < Timers[TimerType.LerpVelocity])
			{
				Timers[TimerType.LerpVelocity] -= DeltaTime;
				float rate = LerpVelocityRate * DeltaTime;
				rigidbody2D.velocity = Vector2.Lerp(rigidbody2D.velocity,Velocity2D,rate);
			}
			else
			{
				rigidbody2D.velocity = Velocity2D;
			}
		}
		
		// --------
		// 	colliders
		
		protected virtual void SetupColliders()
		{
			// These three child names must exist under this object, since each result is used
			// straight away.
			hitGimmickEvent = transform.FindChild("HitGimmickCollider").GetComponent<OnTriggerEvents>();
			hitGodPowerEvent = transform.FindChild("HitGodPowerCollider").GetComponent<OnTriggerEvents>();
			hitStageEvent = transform.FindChild("StageCollider").GetComponent<OnCollisionEvents>();
			colliderObject.Add(hitGimmickEvent.gameObject);
			colliderObject.Add(hitGodPowerEvent.gameObject);
			colliderObject.Add(hitStageEvent.gameObject);
		}

		protected virtual void SetEnableColliders(bool enable)
		{
			// Disabling also clears the recorded events, so stale enters or stays are not read
			// after the colliders come back.
			hitGodPowerEvent.collider2D.enabled = enable;
			hitGimmickEvent.collider2D.enabled = enable;
			hitStageEvent.collider2D.enabled = enable;
			if(!enable)
			{
				ClearColliders();
			}
			
			// たまに当たり判定がonなのにtriggerで反応しなくなる
			// 仕方がないのでActive自体をOnにする　いいのかこれ
			foreach (GameObject col in colliderObject)
			{
				col.SetActive(enable);
			}
		}

		protected virtual void ClearColliders()
		{
			// Empties the records the event holders keep, so the next poll sees only new contacts.
			hitGodPowerEvent.Clear();
			hitGimmickEvent.Clear();
			hitStageEvent.Clear();
		}

		// -----------
		// physics
		
		protected PhysicsSettings PhysicsSettings
		{
			get
			{
				return physicsSettings;
			}
		}

		protected void SetupPhysicsSettings()
		{
			// Takes the settings from the PhysicsManager. Every parameter property below reads
			// through physicsSettings, so this must run before any of them.
			physicsSettings = SingletonMonoBehaviour<PhysicsManager>.Instance.PhysicsSettings;
		}
		
		// -------
		// パラメータ
		protected float Speed
		{
			get
			{
				return physicsSettings.BaseMoveSpeed;
			}
		}
		
		protected float CannonSpeed
		{
			get
			{
				return physicsSettings.CannonMoveSpeed;
			}
		}

		protected float Gravity
		{
			get
			{
				return physicsSettings.Gravity;
			}
		}

		protected float ReverseWaitTime
		{
			get
			{
				return physicsSettings.ReverseWaitTime;
			}
		}
		
		protected float LerpVelocityTime
		{
			get
			{
				return physicsSettings.LerpVelocityTime;
			}
		}
		
		protected float LerpVelocityRate
		{
			get
			{
				return physicsSettings.LerpVelocityRate;
			}
		}
		
		protected float GodPowerWaterTime
		{
			get
			{
				return physicsSettings.GodPowerWaterTime;
			}
		}

		// ------
		// Effects:

		protected virtual void SetupFx()
		{
			effectsFolder = GameObjectUtil.CreateEmptyObject("EffectFolder", Vector3.zero, gameObject, false);

			// Numb is created under the folder, then hidden by ResetFx until thunder shows it.
			GameObject effect = GameObjectUtil.CreateGameObject(
				"ellerix/Prefabs/Effect/Character/Anim/FX_Numb",
				Vector3.zero,
				effectsFolder,
				true);
			effects.Add(EffectType.Numb,effect);
			
			ResetFx();
		}

		protected virtual void ResetFx()
		{
			// Hides every effect without destroying it, so each can be shown again.
			foreach (GameObject fx in effects.Values)
			{
				fx.SetActive(false);
			}
		}

		protected bool IsActiveFx(EffectType type)
		{
			// Indexes directly, so a type that SetupFx did not add throws; SetFxAnimSpeed checks
			// for the key first.
			return effects[type].activeSelf;
		}

		protected void SetFxAnimSpeed(EffectType type, float speed)
		{
			if(!effects.ContainsKey(type))
			{
				return;
			}
			GameObjectUtil.SetAnimatorSpeed(effects[type],speed,true);
		}
		
		protected GameObject GetFx(EffectType type)
		{
			return effects[type];
		}
		
		protected virtual void UpdateFx()
		{
			// Keeps the numb animation in step with TimeScale, for example half speed at 0.5.
			if(IsActiveFx(EffectType.Numb))
			{
				SetFxAnimSpeed(EffectType.Numb,SingletonMonoBehaviour<TimeManager>.Instance.TimeScale);
			}
		}
		
		protected virtual GameObject CreateDeadEffect()
		{
			// Spawns at the current position with no parent, so it does not shrink with the
			// character during UpdateDead.
			return GameObjectUtil.CreateGameObject(
				"ellerix/Prefabs/Effect/Character/Particle/PlayerDeath",
				transform.position,
				null,
				true);
		}
		
		protected virtual void ResetAnimSpeedWing()
		{
			GameObjectUtil.SetAnimatorSpeed(animatorWing,1.0f,true);
		}

		// ---------
		// visual
		
		public float VisualSwayWidth
		{
			get
			{
				return visualSwayWidth;
			}
		}

		public float VisualSwayCycle
		{
			get
			{
				return visualSwayCycle;
			}
		}
		
		protected virtual void SetupVisual()
		{
			// Needs a child named Sprite; the visual methods and the direction flips act on it.
			spriteObject = transform.FindChild("Sprite").gameObject;
		}

		protected virtual void SetEnableVisual(bool enable)
		{
			spriteObject.SetActive(enable);
		}

		protected virtual void ResetVisualPosition()
		{
			// Zeroing the sway timer restarts the sine at 0, so the bob starts from rest.
			Timers[TimerType.VisualSway] = 0;
			spriteObject.transform.localPosition = Vector3.zero;
		}

		protected void LerpVisualPosition(Vector3 pos)
		{
			// Moves 1 percent of the remaining distance per call, so the sprite returns slowly and
			// only approaches the target.
			spriteObject.transform.localPosition = Vector3.Lerp(
				spriteObject.transform.localPosition,
					pos,
					0.01f);
		}
		
		protected virtual void UpdateVisualPosition()
		{
			// There are three cases. Under thunder the sprite shakes sideways. When the down ray's
			// shape is not Plane, or the character is not grounded, it drifts back to the origin
			// and the timer is not stored, so the bob later resumes at the same phase. Otherwise
			// it bobs on y.
			float timer = Timers[TimerType.VisualSway];
			timer += DeltaTime;
			
			// 雷の影響時の処理
			if(IsDuringThunderPower)
			{
				// x offset = GodPowerThunderSwayWidth × sin(GodPowerThunderSwayCycle × timer).
				float sin = (float)Math.Sin(PhysicsSettings.GodPowerThunderSwayCycle * timer);
				float width = PhysicsSettings.GodPowerThunderSwayWidth;

				GameObjectUtil.SetLocalPositionX(spriteObject,width * sin);
				
				Timers[TimerType.VisualSway] = timer;
				return;
			}

			// 浮いていると処理を停止します。
			if(hitRays[DirectionType.Down].Shape != PhysicsManager.StageShapeType.Plane)
			{
				LerpVisualPosition(Vector3.zero);
				return;
			}
			
			if(!Status.IsStatus(StatusType.OnGround))
			{
				LerpVisualPosition(Vector3.zero);
				return;
			}

			// sin波の算出 (雷の揺れで残った横のずれも戻す)
			GameObjectUtil.SetLocalPositionX(spriteObject,0);
			// With the default width and cycle, timer 0.39 gives sin(1.56) ≈ 1, so y ≈ 8, the top
			// of the bob.
			GameObjectUtil.SetLocalPositionY(spriteObject,Mathf.Sin(visualSwayCycle * timer) * visualSwayWidth);
			
			Timers[TimerType.VisualSway] = timer;
		}

		protected float DeltaTime
		{
			get
			{
				// Every timer and rate step in this class uses this scaled value, so TimeScale 0
				// freezes them all.
				return Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			}
		}
		
		public Vector2 Position2D
		{
			get
			{
				return new Vector2(transform.position.x,transform.position.y);
			}
		}

		public float PositionZ
		{
			set
			{
				// Changes only z and keeps x and y.
				Vector3 move = transform.position;
				move.z = value;
				transform.position = move;
			}
		}
		
		/// <summary>
		/// ステート遷移時の初期化
		/// </summary>
		protected virtual void UpdateWaitStart()
		{
			// Prepares the wait state: all bits, effects and timers are reset, colliders are
			// enabled with empty records, and the body is stopped.
			Status.Reset();
			ResetFx();
			ResetTimer();
			ResetAnimSpeedWing();
			PositionZ = 100.0f;
			SetEnableColliders(true);
			ClearColliders();
			rigidbody2D.velocity = Vector2.zero;
		}
		
		/// <summary>
		/// ステート遷移時の初期化
		/// </summary>
		protected virtual void UpdateDeadStart()
		{
			// Starts the death sequence. Only the stage collider is disabled here, a crash sound
			// and particle effect play, and the State timer is zeroed for UpdateDead.
			isUpdateDeadFinish = false;
			Status.Reset();
			IMonoSingleton<SoundManager>.instance.sound.PlayByOrder("death_crash_my_a_01",transform.position);
			CreateDeadEffect();
			rigidbody2D.velocity = Vector2.zero;
			hitStageEvent.collider2D.enabled = false;
			Timers[TimerType.State] = 0;
		}

		/// <summary>
		/// 処理内容
		/// </summary>
		protected virtual void UpdateDead()
		{
			// Shrinks toward zero, using the elapsed time as the lerp factor. Lerp clamps the
			// factor at 1, so the scale is zero by one second, and isUpdateDeadFinish becomes true
			// on the first call after the timer passes 1.0.
			rigidbody2D.velocity = Vector2.zero;
			float timer = Timers[TimerType.State];
			timer += DeltaTime;
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, timer / 1.0f);
			isUpdateDeadFinish = 1.0f < timer;
			Timers[TimerType.State] = timer;
		}
		
		/// <summary>
		/// ステート遷移時の初期化
		/// </summary>
		protected virtual void UpdateUsualStart()
		{
			Status.Reset();
			ResetVisualPosition();
			ResetTimer();
			ResetAnimSpeedWing();
			SetEnableColliders(true);
			PositionZ = 100.0f;
			ClearColliders();

			// The facing vector at base speed is the starting target until the first
			// MainProc_Stage overwrites it.
			Velocity = Direction.Vector * Speed;
		}

		/// <summary>
		/// 処理内容
		/// </summary>
		protected virtual void UpdateUsual()
		{
			// The order matters. The collision reads set the status bits, and the status check can
			// end the update through PlayDead before any movement. Motion, effects, visuals and
			// rotation then use the fresh bits.
			UpdateUsual_Collision();
			
			if(UpdateUsual_Status())
			{
				PlayDead();
				return;
			}

			GameObjectUtil.SetAnimatorSpeed(animatorWing,1.0f,true);

			UpdateUsual_MainProc();
			UpdateFx();
			UpdateVisualPosition();
			UpdateUsual_Rotation();
			
			// 遅延リセットだと調整が面倒なので、手動でフラグを下げる
			Status.Off(StatusType.OnHitWall);
		}

		protected virtual void UpdateUsual_Collision()
		{
			// Rays come first because the squash, wall and ground checks read them. Stage contact
			// follows, then the god power and gimmick triggers in enter, stay and exit order, and
			// any handler can add bits, including OnDead.
			RaycastStage();
			JudgeSquashing();
			JudgeHitWall();
			JudgeHitGround();
			
			OnCollisionStage(hitStageEvent);
			OnTriggerEnterGodPower(hitGodPowerEvent);
			OnTriggerStayGodPower(hitGodPowerEvent);
			OnTriggerExitGodPower(hitGodPowerEvent);
			
			OnTriggerEnterGimmick(hitGimmickEvent);
			OnTriggerStayGimmick(hitGimmickEvent);
			OnTriggerExitGimmick(hitGimmickEvent);
		}
		
		protected virtual bool UpdateUsual_Status()
		{
			// Returns true only when dead, so the caller stops.
			if(Status.IsStatus(StatusType.OnDead))
			{
				return true;
			}
			
			if(IsFitReverseConditions)
			{
				// On a flip the Reverse timer is set to ReverseWaitTime, which makes JudgeHitWall
				// skip until it runs out. This keeps the same wall from turning the character
				// again on the next frame.
				Direction.Reverse(spriteObject);
				Timers[TimerType.Reverse] = ReverseWaitTime;
			}

			// 状態異常の判定
			if(gimmickIvy != null && gimmickIvy.GimmickPhase != IvyGimmick.Phase.Growing)
			{
				Status.Off(StatusType.OnGrowIvy);
			}
			return false;
		}
		
		protected virtual void UpdateUsual_MainProc()
		{
			// Each step may overwrite Velocity, so later steps win. The cannon wait and the
			// thunder stop zero it near the end, and FixedVelocity then applies the result.
			MainProc_Stage();
			MainProc_GodPowerWater();
			MainProc_BalancePlate();
			MainProc_GodPowerWind();
			MainProc_GimmickIvy();
			MainProc_Cannon();
			MainProc_GodPowerThunder();
			FixedVelocity();
		}
		
		protected virtual void UpdateUsual_Rotation()
		{
			// On the ground the body tilts toward ±45 degrees on slopes, mirrored by facing;
			// facing left on an UpSlope gives -45. In the air it returns upright. The lerp factor
			// 6 × DeltaTime is about 0.12 per frame at a step of 0.02.
			if(Status.IsStatus(StatusType.OnGround))
			{
				float angle = 0.0f;
				switch(hitRays[DirectionType.Down].Shape)
				{
					case PhysicsManager.StageShapeType.UpSlope:
					{
						angle = +45.0f;
					}break;
					case PhysicsManager.StageShapeType.DownSlope:
					{
						angle = -45.0f;
					}break;
				}
				angle *= Direction.IsRight ? 1.0f : -1.0f;

				transform.localRotation = 
					Quaternion.Lerp(transform.localRotation, 
					                Quaternion.Euler(0,0,angle),
					                6.0f * DeltaTime);
			}
			else
			{
				transform.localRotation = Quaternion.Lerp(transform.localRotation,
				                                          Quaternion.identity,
				                                          6.0f * DeltaTime);
			}
		}

		// ------------
		// レイヤー
		
		protected int LayerMaskStage
		{
			get
			{
				return layerMaskStage;
			}
		}

		protected virtual void SetupLayerMask()
		{
			// The three layer names are combined into one mask for the stage casts.
			layerMaskStage = SingletonMonoBehaviour<LayerManager>.Instance.getLayerMask(
				new string[]{ "Rock", "Stage", "Mobile" });
		}

		// -------
		// ステージ判定
		
		protected Dictionary<DirectionType,PhysicsManager.HitStageInfo> HitRays
		{
			get
			{
				return hitRays;
			}
		}

		protected Vector3 SlopeVector
		{
			get
			{
				return new Vector3(SlopeVector2D.x,SlopeVector2D.y,0.0f);
			}
		}
		
		protected virtual void RaycastStage()
		{
			// Up and down use straight rays, and left and right use circle casts with the extra
			// argument 10.0. Every cast passes the facing vector. The HitRays property and the
			// hitRays field refer to the same dictionary.
			HitRays[DirectionType.Up] = 
				SingletonMonoBehaviour<PhysicsManager>.Instance
					.GetStageHitInfo(Position2D, Vector2.up, Direction.Vector2D, LayerMaskStage);

			HitRays[DirectionType.Down] = 
				SingletonMonoBehaviour<PhysicsManager>.Instance
					.GetStageHitInfo(Position2D, -Vector2.up, Direction.Vector2D, LayerMaskStage);

			hitRays[DirectionType.Left] = 
				SingletonMonoBehaviour<PhysicsManager>.Instance
					.GetStageHitInfo_CircleCast(Position2D,-Vector2.right,direction.Vector2D,layerMaskStage,10.0f);
			
			hitRays[DirectionType.Right] = 
				SingletonMonoBehaviour<PhysicsManager>.Instance
					.GetStageHitInfo_CircleCast(Position2D,Vector2.right,direction.Vector2D,layerMaskStage,10.0f);
		}
		
		/// <summary>
		/// 始点と終点に何かヒットしていて、かつ始点と終点が挟まれる条件か
		/// </summary>
		protected bool IsSquashing(PhysicsManager.HitStageInfo start, 
		                           PhysicsManager.HitStageInfo end, 
		                           float bias)
		{
			// A miss on either side means nothing presses from that side.
			if(!start.IsHit || !end.IsHit)
			{
				return false;
			}

			// おなじ対象にヒットしている場合は押しつぶされていないと判定
			if(start.Ray.transform.gameObject == end.Ray.transform.gameObject)
			{
				return false;
			}
			
			// Whether the two hit points count as pressing is left to PhysicsManager.IsHitLength
			// with the given bias.
			return PhysicsManager.IsHitLength(start.Ray.point,end.Ray.point,bias);
		}

		/// <summary>
		/// プレイヤーが押しつぶされている状態か
		/// </summary>
		protected virtual void JudgeSquashing()
		{
			// Only the In and Stay cannon phases are exempt; during OnCannonOut squashing can
			// still kill.
			if(Status.IsEither(StatusType.OnCannonIn, StatusType.OnCannonStay))
			{
				// デバッグ用。プレイヤーが押しつぶされていると、反応しなくなってビックリするので
				return;
			}

			// 横から
			if(IsSquashing(hitRays[DirectionType.Left],hitRays[DirectionType.Right],PressBias))
			{
				Status.On(StatusType.OnDead);
				return;
			}
		
			// 上下から
			if(IsSquashing(hitRays[DirectionType.Down],hitRays[DirectionType.Up],PressBias))
			{
				Status.On(StatusType.OnDead);
				return;
			}
		}
		
		/// <summary>
		/// もう半分以上沈み込んで、壁に触れていると判定するかどうか
		/// </summary>
		protected virtual void JudgeHitWall()
		{
			
			// The Reverse timer drops on every call, even below zero, and no wall is reported
			// while it is positive.
			Timers[TimerType.Reverse] -= DeltaTime;
			if(0 < Timers[TimerType.Reverse])
			{
				return;
			}
			
			// 風の処理中は壁を無視。
			if(IsDuringWindPower)
			{
				return;
			}
			
			if(Status.IsStatus(StatusType.OnGrowIvy))
			{
				return;
			}

			// Uses the ray on the facing side, so only a wall ahead counts.
			PhysicsManager.HitStageInfo info = HitRays[Direction.Type];
			// A wall needs a hit whose point passes IsHitLength against the centre with WallBias.
			bool isWall = info.IsHit && PhysicsManager.IsHitLength(Position2D,info.Ray.point,WallBias);
			if(!isWall)
			{
				return;
			}

			// 落下中の岩石は壁として扱わない
			RockGimmick rock = info.Ray.transform.GetComponent<RockGimmick>();
			if(rock != null)
			{
				if(rock.State == RockGimmick.StoneState.Fall)
				{
					return;
				}
			}
			
			// Outside the cannon both Wall and Ceiling shapes count. While any cannon bit is set
			// only Wall does, so a ceiling during OnCannonOut does not end the flow in
			// MainProc_Cannon.
			if(!IsDuringCannon)
			{
				if(info.Shape == PhysicsManager.StageShapeType.Wall ||
				   info.Shape == PhysicsManager.StageShapeType.Ceiling)
				{
					Status.On(StatusType.OnHitWall);
				}
			}
			else
			{
				if(info.Shape == PhysicsManager.StageShapeType.Wall)
				{
					Status.On(StatusType.OnHitWall);
				}
			}
		}

		/// <summary>
		/// 地面に立てているかどうか
		/// </summary>
		protected virtual void JudgeHitGround()
		{
			// Uses only the down ray.
			PhysicsManager.HitStageInfo info = HitRays[DirectionType.Down];

			bool isLookGround 
				= (info.Shape == PhysicsManager.StageShapeType.Plane) || 
					(info.Shape == PhysicsManager.StageShapeType.UpSlope) || 
					(info.Shape == PhysicsManager.StageShapeType.DownSlope);
			
			// Ground needs a hit, a distance within GroundBias, and a plane or slope shape below.
			bool isGround = info.IsHit && PhysicsManager.IsHitLength(Position2D,info.Ray.point,GroundBias) && isLookGround;
			
			bool lastIsGround = Status.IsStatus(StatusType.OnGround);

			Status.Set(isGround,StatusType.OnGround);
			
			// True for one update only: the first after leaving the ground, when last frame was
			// grounded and this one is not. MainProc_Stage uses it to start the velocity blend.
			Status.Set(!isGround && lastIsGround,StatusType.OnAirEnter);

			if(isGround)
			{
				// The slope is stored only on the ground, so in the air the last value is kept.
				SlopeVector2D = info.SlopeVector;
			}
		}

		// ------
		// Hit
		
		protected virtual void OnCollisionStage(OnCollisionEvents col)
		{
			
			// The bit follows the current frame's contacts and is cleared when there is neither an
			// enter nor a stay.
			if(col.IsEnter||col.IsStay)
			{
				Status.On(StatusType.OnHitStage);
			}
			else
			{
				Status.Off(StatusType.OnHitStage);
			}
		}

		protected override void OnTriggerStayGodPowerWind(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			// Wind starts only once per stay in the trigger. The Invalid bit blocks repeats until
			// exit clears it, and a wind phase or cannon sequence already under way also blocks
			// it. The timer is zeroed and the start position stored for the height cap.
			if(IsDuringWindPower)
			{
				return;
			}

			if(IsDuringCannon)
			{
				return;
			}// 吸い込まれ中は時間稼ぎ

			if(Status.IsStatus(StatusType.OnGodPowerWindInvalid))
			{
				return;
			}
			Status.On(StatusType.OnGodPowerWindInvalid);
			
			windStartPos = transform.position;
			Status.On(StatusType.OnGodPowerWindRise);
			Timers[TimerType.GodPowerWind] = 0.0f;
		}

		protected override void OnTriggerExitGodPowerWind(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			// Leaving the wind area is the only thing that allows the next wind.
			Status.Off(StatusType.OnGodPowerWindInvalid);
		}

		protected override void OnTriggerEnterGodPowerThunder(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			// Skipped during the cannon In and Stay phases. The wing speed and sound change on
			// every hit, but a repeat hit while stunned only restarts the stun timer, which
			// lengthens the stun.
			if(Status.IsEither(StatusType.OnCannonIn,StatusType.OnCannonStay))
			{
				return;
			}
			
			GameObjectUtil.SetAnimatorSpeed(animatorWing,10.0f,true);
			
 			IMonoSingleton<SoundManager>.instance.sound.PlayByOrder( "foley_movement_numb_my_a_01",transform.position );

			// 重複使用は停止時間をリセット
			if(IsDuringThunderPower)
			{
				Timers[TimerType.GodPowerThunder] = 0.0f;
				return;
			}

			// サンダーエフェクト
			GameObject thunder = GetFx(EffectType.Numb);
			// Shows the numb effect 30 units above the character. LerpVelocity is zeroed so the
			// stop takes effect at once rather than blending.
			thunder.SetActive(true);
			thunder.transform.localPosition = Vector3.up * 30.0f;
			
			Timers[TimerType.LerpVelocity] = 0.0f;
			Status.On(StatusType.OnGodPowerThunder);

			// 流れ中の雷使用はリセット
			Status.Off(StatusType.OnCannonOut);
		}
		
		protected override void OnTriggerEnterGodPowerWater(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			// Water is refused during cannon, thunder or wind, so it never runs alongside them. A
			// new hit restarts the water timer.
			if(IsDuringCannon)
			{
				return;
			}
			
			if(IsDuringThunderPower)
			{
				return;
			}
			
			if(IsDuringWindPower)
			{
				return;
			}

			Status.On(StatusType.OnGodPowerWater);
			Timers[TimerType.GodPowerWater] = 0.0f;
			
			animatorWing.Play("Rain");
		}

		protected override void OnTriggerEnterGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			OnTriggerGodPowerEarth(triggerEvent,godPower);
		}

		protected override void OnTriggerStayGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			// Enter and stay share one check, so a rock that becomes deadly while the character is
			// still inside kills it.
			OnTriggerGodPowerEarth(triggerEvent,godPower);
		}

		protected virtual void OnTriggerGodPowerEarth(OnTriggerEvents triggerEvent, BaseGodPower godPower)
		{
			if(Status.IsEither(StatusType.OnCannonIn,StatusType.OnCannonStay))
			{
				return;
			}
			// Both components are read from the same god power object. A rock in Fall kills only
			// within 53.5 units horizontally; in any other state it kills when IsKillYou is true.
			EarthPower earth = godPower.GetComponent<EarthPower>();
			RockGimmick rock = godPower.GetComponent<RockGimmick>();
			// 落下時は補整
			if(rock.State == RockGimmick.StoneState.Fall)
			{
				if( Mathf.Abs( earth.transform.position.x - transform.position.x ) < 53.5f )
				{
					Status.On(StatusType.OnDead);
				}
			}
			else
			{
				if(rock.IsKillYou)
				{
					Status.On(StatusType.OnDead);
				}
			}
		}

		protected override void OnTriggerEnterGimmickFire(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			// Fire kills on entry.
			Status.On(StatusType.OnDead);
		}

		protected override void OnTriggerEnterGimmickToge(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			// Toge kills on entry and, through the stay handler below, while still touching.
			Status.On(StatusType.OnDead);
		}
		
		protected override void OnTriggerStayGimmickToge(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			Status.On(StatusType.OnDead);
		}

		protected override void OnTriggerEnterGimmickIvy(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			// Ignored during the cannon, and a falling ivy kills. A growing ivy is grabbed only
			// when the character's x lies strictly inside the stem band, ivy x ± GRID_PX ×
			// GrowIvyStopRate; a rate of 0.25 gives a band half a grid wide.
			if(IsDuringCannon)
			{
				return;
			}
			
			IvyGimmick ivy = gimmick.GetComponent<IvyGimmick>();
			
			if(ivy == null)
			{
				return;
			}

			// 倒れてきている蔦に触れていると即死
			if(ivy.GimmickPhase == IvyGimmick.Phase.Falling)
			{
				Status.On(StatusType.OnDead);
				return;
			}
			
			// プレイヤーが伸びている蔦を掴む
			// 茎の部分に触れているかどうか
			Vector3 ivyPosition = ivy.transform.position;
			Vector3 characterPosition = transform.position;
			float ivyMinX = ivyPosition.x - Constant.GRID_PX * PhysicsSettings.GrowIvyStopRate;
			float ivyMaxX = ivyPosition.x + Constant.GRID_PX * PhysicsSettings.GrowIvyStopRate;
			
			bool isIvyPartition = (ivyMinX < characterPosition.x) && (characterPosition.x < ivyMaxX);
			
			// プレイヤーと蔦の位置で判定
			if(ivy.GimmickPhase == IvyGimmick.Phase.Growing && isIvyPartition)
			{
				gimmickIvy = ivy;
				Status.On(StatusType.OnGrowIvy);
			}
		}

		protected override void OnTriggerExitGimmickIvy(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			// Releases only the ivy actually held, so leaving some other ivy does not drop the
			// grab.
			if(gimmickIvy == gimmick.GetComponent<IvyGimmick>())
			{
				gimmickIvy = null;
				Status.Off(StatusType.OnGrowIvy);
			}
		}
		

		protected override void OnTriggerEnterGimmickBalancePlate(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			// The plate is stored for MainProc_BalancePlate. A second plate replaces the first,
			// and leaving any plate clears the stored one.
			Status.On(StatusType.OnBalancePlate);
			gimmickBalancePlate = gimmick.GetComponent<BalancePlateGimmick>();
		}
		
		protected override void OnTriggerExitGimmickBalancePlate(OnTriggerEvents triggerEvent, Gimmick gimmick)
		{
			Status.Off(StatusType.OnBalancePlate);
			gimmickBalancePlate = null;
		}
		
		// ------
		// UpdateMainProc
		
		protected virtual void MainProc_Stage()
		{
			// When grounded, the character walks along the slope. If the down hit point is closer
			// than √0.8 ≈ 0.89 × GroundBias, 10 percent of GroundBias is added upward. With
			// GroundBias 40 the squared threshold is 1280 (about 35.8 units) and the push is 4.
			if(Status.IsStatus(StatusType.OnGround))
			{
				Velocity = GetOnGroundVelocity();
				
				PhysicsManager.HitStageInfo down = HitRays[DirectionType.Down];
				float square = (Position2D - down.Ray.point).sqrMagnitude;
				float lengthSquare = GroundBias * GroundBias;
				if(square < lengthSquare * 0.8f)
				{
					Velocity.y += GroundBias * 0.1f;
				}
			}
			else
			{
				// In the air, OnAirEnter starts a LerpVelocity blend so the switch to falling is
				// eased. Touching the stage uses the first recorded contact's normal: walls and
				// ceilings fall under gravity, and any other shape keeps walking along the slope.
				if(Status.IsStatus(StatusType.OnAirEnter))
				{
					Timers[TimerType.LerpVelocity] = LerpVelocityTime;
				}
				
				if(Status.IsStatus(StatusType.OnHitStage))
				{
					
					Collision2D col = null;
					// Enter contacts take priority over stay contacts.
					if(hitStageEvent.IsEnter)
					{
						col = hitStageEvent.EnterCollisions[0];
					}
					else if(hitStageEvent.IsStay)
					{
						col = hitStageEvent.StayCollisions[0];
					}
					PhysicsManager.StageShapeType shape = 
						SingletonMonoBehaviour<PhysicsManager>.Instance
							.GetStageShapeType(Direction.Vector2D,col.contacts[0].normal);
	
					switch(shape)
					{
						case PhysicsManager.StageShapeType.Wall:
						case PhysicsManager.StageShapeType.Ceiling:
						{
							Velocity = GetGravityVelocity();
						}break;
						default:
						{
							Velocity = GetOnGroundVelocity();
						}break;
					}
				}
				else
				{
					// 重力影響下で地面に立っていない場合
					Velocity = GetGravityVelocity();
				}
			}
		}

		protected virtual void MainProc_Cannon()
		{
			// The pull-in lasts 0.5 seconds of scaled time. rate = timer / 0.5 is the lerp factor
			// for both scale and position, so at 0.25 s half of the remaining gap closes. After
			// 0.5 s the phase moves to Stay and the timer resets. Stay holds still until
			// OutCannon. Out flows at CannonSpeed, or 1.7 times on slopes and ceilings ahead (10
			// becomes 17), and ends on a wall hit.
			if(!IsDuringCannon)
			{
				return;
			}
			// 大砲に吸い込まれていく
			if(Status.IsStatus(StatusType.OnCannonIn))
			{
				float timer = Timers[TimerType.Cannon];
				timer += DeltaTime;
				
				float rate = timer / 0.5f;
				transform.localScale = Vector3.Lerp(transform.localScale,Vector3.zero,rate);
				
				Vector3 pos = Vector3.Lerp(transform.position,gimmickCannon.transform.position,rate);
				transform.position = new Vector3(pos.x,pos.y,transform.position.z);
				
				if(0.5f < timer)
				{
					Status.OnOff(StatusType.OnCannonStay, StatusType.OnCannonIn);
					timer = 0f;
				}

				Timers[TimerType.Cannon] = timer;
			}
			else if(Status.IsStatus(StatusType.OnCannonStay))
			{
				// 待機中
				Velocity = Vector3.zero;
			}
			else if(Status.IsStatus(StatusType.OnCannonOut))
			{
				// 急斜面限定で流れを速くする
				PhysicsManager.StageShapeType shape = hitRays[Direction.Type].Shape;
				if(shape == PhysicsManager.StageShapeType.UpSlope ||
				   shape == PhysicsManager.StageShapeType.DownSlope ||
				   shape == PhysicsManager.StageShapeType.Ceiling)
				{
					Velocity = Direction.Vector * (CannonSpeed * 1.7f);
				}
				else
				{
					Velocity = Direction.Vector * CannonSpeed;
				}

				if(Status.IsStatus(StatusType.OnHitWall))
				{
					Status.Off(StatusType.OnCannonOut);
					return;
				}
			}
		}
		
		protected virtual void MainProc_GimmickIvy()
		{
			// Each call stops the walk and moves 30 percent of the x gap toward the ivy, so 10
			// units away moves 3; y is kept.
			if(Status.IsStatus(StatusType.OnGrowIvy))
			{
				Velocity = Vector3.zero;
				
				Vector2 lerp = Position2D;
				lerp.x = gimmickIvy.transform.position.x;
				rigidbody2D.MovePosition(Vector2.Lerp(Position2D,lerp,0.3f));
			}
		}

		protected virtual void MainProc_GodPowerWind()
		{
			// Exactly one phase handler runs per call, and each returns the updated timer to
			// store.
			if(!IsDuringWindPower)
			{
				return;
			}
			
			float timer = Timers[TimerType.GodPowerWind];
			if(Status.IsStatus(StatusType.OnGodPowerWindRise))
			{
				Timers[TimerType.GodPowerWind] = MainProc_GodPowerWindRise(timer);
				return;
			}

			if(Status.IsStatus(StatusType.OnGodPowerWindHoverring))
			{
				Timers[TimerType.GodPowerWind] = MainProc_GodPowerWindHovering(timer);
				return;
			}

			if(Status.IsStatus(StatusType.OnGodPowerWindFall))
			{
				Timers[TimerType.GodPowerWind] = MainProc_GodPowerWindFall(timer);
				return;
			}
			
			Timers[TimerType.GodPowerWind] = timer;
		}
		
		protected virtual float MainProc_GodPowerWindRise(float timer)
		{
			// Zeroing LerpVelocity every frame makes the rise velocity apply directly, and x uses
			// the decayed walk speed. Lift is cut once the character is more than 83.2 units above
			// where the rise began.
			Timers[TimerType.LerpVelocity] = 0f;
			float rise_time = PhysicsSettings.GodPowerWindRiseTime;
			// remain_rate falls from 1 to 0 over the rise, so lift fades linearly; at half of
			// rise_time the upward speed is half of GodPowerWindForce.
			float remain_rate = 1.0f - timer / rise_time;
			Velocity.y = PhysicsSettings.GodPowerWindForce * remain_rate;
			Velocity.x = CalcBaseMoveSpeed(physicsSettings.GodPowerWindDecay);

			// 頭打ち解消
			// 上に飛びすぎて、初期値から一定距離上に飛んだら止まります
			if(83.2f < (transform.position.y - windStartPos.y))
			{
				Velocity.y = 0f;
			}
			
			GameObjectUtil.SetAnimatorSpeed(animatorWing,PhysicsSettings.WindRiseWingSpeed,true);
			
			timer += DeltaTime;
			if(rise_time <= timer)
			{
				// Setting LerpVelocity to 1 at the end of the rise makes the hover velocity ease
				// in.
				Timers[TimerType.LerpVelocity] = 1f;// ここで設定して、重み付け経過で戻しています
				Status.OnOff(StatusType.OnGodPowerWindHoverring,StatusType.OnGodPowerWindRise);
				timer = 0.0f;

			}
			return timer;
		}
		
		protected virtual float MainProc_GodPowerWindHovering(float timer)
		{
			// Hover holds y at zero and walks at full speed. The wing speed eases from the rise
			// value to the hover value as past_rate goes from 0 to 1, and after hovering_time the
			// fall phase starts with the timer reset.
			float hovering_time = PhysicsSettings.GodPowerWindHoveringTime;
			float past_rate = timer / hovering_time;
			Velocity.y = 0f;
			Velocity.x = CalcBaseMoveSpeed(1f);
			
			GameObjectUtil.LerpAnimatorSpeed(animatorWing,
				PhysicsSettings.WindRiseWingSpeed,PhysicsSettings.WindHoveringWingSpeed,
				past_rate,true);
			
			timer += DeltaTime;
			if(hovering_time < timer)
			{
				Status.On(StatusType.OnGodPowerWindFall);
				Status.Off(StatusType.OnGodPowerWindHoverring);
				timer = 0.0f;
			}
			return timer;
		}
		
		protected virtual float MainProc_GodPowerWindFall(float timer)
		{
			// Only x is set, so y keeps what MainProc_Stage wrote earlier this frame, such as
			// gravity. The fall ends on the ground or on any new stage contact with a plane or
			// slope shape.
			timer += DeltaTime;
			Velocity.x = CalcBaseMoveSpeed(physicsSettings.GodPowerWindDecay);
			GameObjectUtil.LerpAnimatorSpeed(animatorWing,
				PhysicsSettings.WindHoveringWingSpeed,1.0f,
				timer / PhysicsSettings.WindFallWingSpeedFollowTime,true);

			bool isUpdateApply = false;
			if(Status.IsStatus(StatusType.OnGround))
			{
				isUpdateApply = true;
			}
			if(Status.IsStatus(StatusType.OnHitStage))
			{
				if(hitStageEvent.IsEnter)
				{
					foreach(Collision2D col in hitStageEvent.EnterCollisions)
					{
						PhysicsManager.StageShapeType shape = 
							SingletonMonoBehaviour<PhysicsManager>.Instance
								.GetStageShapeType(Direction.Vector,col.contacts[0].normal);
						switch(shape)
						{
							case PhysicsManager.StageShapeType.Plane:
							case PhysicsManager.StageShapeType.UpSlope:
							case PhysicsManager.StageShapeType.DownSlope:
							{
								isUpdateApply = true;
							}break;
						}
					}
				}
			}
			
			if(isUpdateApply)
			{
				Status.Off(StatusType.OnGodPowerWindFall);
				Timers[TimerType.LerpVelocity] = 0f;
				
				// ほぼ空中で落下を開始した場合はすぐに反転させる
				if(timer < physicsSettings.WindAfterReverseInvalidTime)
				{
					Timers[TimerType.Reverse] = physicsSettings.WindAfterReverseWaitTime;
				}
			}
			return timer;
		}

		protected virtual void MainProc_GodPowerThunder()
		{
			// Holds the character still on each call until GodPowerThunderStopTime of scaled time
			// passes, then releases it and zeroes the timer.
			if(!IsDuringThunderPower)
			{
				return;
			}

			float time = Timers[TimerType.GodPowerThunder];

			GameObjectUtil.SetAnimatorSpeed(animatorWing,PhysicsSettings.GodPowerThunderWingSpeed,true);

			Velocity = Vector3.zero;
			time += DeltaTime;
			
			if(PhysicsSettings.GodPowerThunderStopTime <= time)
			{
				Release_GodPowerThunder();
				time = 0.0f;
			}
			
			Timers[TimerType.GodPowerThunder] = time;
		}

		protected virtual void Release_GodPowerThunder()
		{
			// Also called from InCannon. Hides the numb effect and restores the normal wing speed.
			GameObjectUtil.SetAnimatorSpeed(animatorWing,1.0f,true);
			GetFx(EffectType.Numb).SetActive(false);
			Status.Off(StatusType.OnGodPowerThunder);
			Timers[TimerType.GodPowerThunder] = 0.0f;
		}

		protected virtual void MainProc_GodPowerWater()
		{
			// Ends on timeout or when cannon, thunder, wind or the reverse conditions hold. The
			// wing speed is reset only on timeout, while both paths play Idle. The timer is stored
			// only while the effect lasts.
			if(!IsDuringWaterPower)
			{
				return;
			}
			float time = Timers[TimerType.GodPowerWater];
			
			time += DeltaTime;

			bool isRelease = false;
			if(GodPowerWaterTime < time)
			{
				GameObjectUtil.SetAnimatorSpeed(animatorWing,1.0f,true);
				isRelease = true;
			}
			if(IsDuringCannon || IsDuringThunderPower ||IsDuringWindPower || IsFitReverseConditions)
			{
				isRelease = true;
			}
			if(isRelease)
			{
				Status.Off(StatusType.OnGodPowerWater);
				animatorWing.Play("Idle");
			}
			else
			{
				Timers[TimerType.GodPowerWater] = time;
			}
		}

		protected virtual void MainProc_BalancePlate()
		{
			// Skipped during wind, with no plate, below the plate's centre, or while the plate
			// waits. Otherwise the body is placed at the down hit point plus 0.6 × GroundBias (24
			// units up for 40), and LerpVelocity is zeroed so no blend pulls it away.
			if(IsDuringWindPower)
			{
				return;
			}

			if(gimmickBalancePlate == null)
			{
				return;
			}
			// 上に立つ判定を補正します
			if(Position2D.y < gimmickBalancePlate.transform.position.y)
			{
				return;
			}
			
			if(gimmickBalancePlate.GimmickPhase == BalancePlateGimmick.Phase.Wait)
			{
				return;
			}
			
			//こっちの上にあるからめり込んでるわ
			Velocity = Vector3.zero;
			Vector2 pos = HitRays[DirectionType.Down].Ray.point;
			pos.y += GroundBias * 0.6f;
			rigidbody2D.MovePosition(pos);

			// 移動を補正したらVを0にする
			Timers[TimerType.LerpVelocity] = 0.0f;
		}
	}
}
