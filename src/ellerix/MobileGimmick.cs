/*
 * Moves another gimmick or ground block between its starting position and a target when switched.
 * Init builds the moved object from the nested MobileBlockInfo through GimmickManager or
 * GroundManager, links it back with SetMobile, and records both end points. SwitchOn and SwitchOff
 * only set onFlag and enter Checking; Update then waits until the moved object reports
 * IsAvailable, picks a destination from onFlag and lerps the Rigidbody2D there over movingTime
 * seconds. SetOnState skips the animation and snaps the object to either end.
 */
using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// ============================================================
	/// 
	/// 移動ギミック
	/// 
	/// ============================================================
	/// </summary>
	public class MobileGimmick : Gimmick
	{
		#region Property

		/// <summary>
		/// フェーズ
		/// </summary>
		public Phase GimmickPhase
		{
			get { return phase; }
		}

		#endregion

		#region LocalMethod

		/// <summary>
		/// ギミックからの生成
		/// </summary>
		private void CreateMobileGimmick()
		{
			//	ギミックのインフォ
			InfoGimmick gInfo = (InfoGimmick)info.Param.MobileBlockInfo;

			// If the manager returns null, the moved object, its transform and its rigidbody are
			// not set here.
			Gimmick gimmick = SingletonMonoBehaviour<GimmickManager>.Instance.GetByType(gInfo.Type);

			if (gimmick != null)
			{
				gimmick.Init(gInfo);
				mobileObj = gimmick;
				// Gives the moved object a back-reference to this mover.
				mobileObj.SetMobile(this);

				mobileTransform = gimmick.transform;
				// The moved object needs a Rigidbody2D, since MovingPhase drives it through
				// MovePosition.
				mobileRigid = gimmick.GetComponent<Rigidbody2D>();
			}
		}
		/// <summary>
		/// グラウンドからの生成
		/// </summary>
		private void CreateMobileGround()
		{
			//	地面のインフォ
			InfoGround gInfo = (InfoGround)info.Param.MobileBlockInfo;

			Ground ground = SingletonMonoBehaviour<GroundManager>.Instance.GetByType(gInfo.Type);

			if (ground != null)
			{
				ground.Init(gInfo);
				mobileObj = ground;
				mobileObj.SetMobile(this);

				mobileTransform = ground.transform;
				mobileRigid = ground.GetComponent<Rigidbody2D>();
			}
		}

		#endregion

		#region Override

		/// <summary>
		/// 起動時
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			//	識別用のタイプを設定
			type = GimmickManager.GimmickType.Mobile;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Init(InfoGimmick newInfo)
		{
			base.Init(newInfo);

			// For any BaseType other than Gimmick or Ground, nothing is created.
			switch (info.Param.MobileBlockInfo.BaseType)
			{
				case BaseInfo.BaseInfoType.Gimmick:
					CreateMobileGimmick();
					break;
				case BaseInfo.BaseInfoType.Ground:
					CreateMobileGround();
					break;
			}

			onFlag = false;

			phase = Phase.Wait;

			// MobileSpeed is used as the duration of one move in seconds, so a larger value means
			// a slower move.
			movingTime = info.Param.MobileSpeed;

			// Relies on the moved object created above; its position at this point becomes the
			// return point for SwitchOff.
			originPos = mobileTransform.position;
			targetPos = info.Param.MobileTargetKey.position;
		}

		/// <summary>
		/// 反映させる
		/// </summary>
		/// <param name="onState"></param>
		public override void SetOnState(bool onState = false)
		{
			if (onState)
			{
				onFlag = true;
				// Snaps instantly and leaves phase unchanged, so no move or sound follows.
				mobileTransform.position = targetPos;
			}
			else
			{
				onFlag = false;
				mobileTransform.position = originPos;
			}
		}

		public override void SwitchOn()
		{
			onFlag = true;
			// Movement starts in CheckingPhase on a later Update; a switch during a move starts a
			// new move from wherever the object is then.
			phase = Phase.Checking;
		}
		public override void SwitchOff()
		{
			onFlag = false;
			phase = Phase.Checking;
		}

		#endregion

		//	Unityからのイベント

		#region Unityイベント

		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			switch (phase)
			{
			case Phase.Wait: break;
			case Phase.Moving: MovingPhase(); break;
			case Phase.Checking: CheckingPhase(); break;
			}
		}

		#endregion

		#region Phase

		/// <summary>
		/// 移動フェーズ
		/// </summary>
		private void MovingPhase()
		{
			timer += Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
			// Lerps from the position captured when the move began; with movingTime 0.25, at timer
			// 0.125 the target point is halfway.
			mobileRigid.MovePosition(Vector3.Lerp(start, end, timer / movingTime));

			//	移動し終わったところで終了する
			if (mobileTransform.position.x == end.x
				&& mobileTransform.position.y == end.y)
			{
				timer = 0;
				// Ends only when the transform matches end exactly on x and y, ignoring z; this
				// last call sets the body to end.
				mobileRigid.MovePosition(end);
				phase = Phase.Wait;
			}
		}
		/// <summary>
		/// トリガーの確認をし、完了したら移動開始
		/// </summary>
		private void CheckingPhase()
		{
			// Stays in Checking and retries every frame until the moved object reports itself
			// available.
			if(!mobileObj.IsAvailable())
			{
				return;
			}

			if (onFlag)
			{
				SetMoveToTarget();
			}
			else
			{
				SetMoveToOrigin();
			}
		}

		/// <summary>
		/// ターゲットに向かって
		/// </summary>
		private void SetMoveToTarget()
		{
			Sound.Play(SE.MOBILE_MOVE, 0);

			// Starting from the current position lets a move reversed partway through continue
			// without a jump.
			start = mobileTransform.position;
			end = targetPos;

			timer = 0;
			phase = Phase.Moving;
		}
		/// <summary>
		/// 元の位置に向かって
		/// </summary>
		private void SetMoveToOrigin()
		{
			Sound.Play(SE.MOBILE_MOVE, 0);
			
			start = mobileTransform.position;
			end = originPos;

			timer = 0;
			phase = Phase.Moving;
		}

		#endregion

		//	変数

		/// <summary>
		/// フェーズの種類
		/// </summary>
		public enum Phase
		{
			Wait = 0,
			Checking,	//	チェック中
			Moving,		//	移動中
		}
		//	フェーズ
		[SerializeField]
		private Phase phase;

		//	オンフラグ
		private bool onFlag;
		//	移動物
		private IMobile mobileObj;
		//	移動物のトランスフォーム
		private Transform mobileTransform;
		//	移動物のリジッド
		private Rigidbody2D mobileRigid;

		//	移動タイマー
		private float timer;

		//	位置
		private Vector3 targetPos = Vector3.zero;
		private Vector3 originPos = Vector3.zero;
		private Vector3 start = Vector3.zero;
		private Vector3 end = Vector3.zero;

		//	移動するときの時間
		private float movingTime = 0.25f;
	}
}
