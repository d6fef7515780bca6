using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// ============================================================
	/// 
	/// ギミック
	/// 
	/// ============================================================
	/// </summary>
	public class Gimmick : BaseObject, IMobile, ISwitchTarget, ISwitchTrigger
	{
		/// <summary>
		/// 初期情報
		/// </summary>
		protected InfoGimmick info;
		/// <summary>
		/// ギミックのタイプ
		/// </summary>
		protected GimmickManager.GimmickType type = GimmickManager.GimmickType.None;
		/// <summary>
		/// ギミックのタイプ
		/// </summary>
		public GimmickManager.GimmickType Type
		{
			// Identifies the concrete kind; subclasses set it in Awake, so it stays None until
			// then.
			get { return type; }
		}
		/// <summary>
		/// 情報
		/// </summary>
		public InfoGimmick Info
		{
			get { return info; }
		}

		/// <summary>
		/// 起動時
		/// </summary>
		protected virtual void Awake()
		{
			// Cleared so a pooled object holds no info until Init supplies it.
			info = null;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="newInfo"></param>
		public virtual void Init(InfoGimmick newInfo)
		{
			// Null info is logged and ignored, leaving position and info unchanged.
			if(newInfo == null)
			{
				Debug.LogError(name + "Invalid info");
				return;
			}
			info = newInfo;

			// The object takes the placement of its info object, so it appears where the stage
			// data puts it.
			transform.position = info.transform.position;
			transform.rotation = info.transform.rotation;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			info = null;
			// Hands this object back to the manager's pool; info is cleared first so a reused
			// instance never keeps stale data.
			SingletonMonoBehaviour<GimmickManager>.Instance.Return(this);
		}

		/// <summary>
		/// 停止
		/// </summary>
		public virtual void Stop() { }

		/// <summary>
		/// プレイ開始時に呼ばれる
		/// </summary>
		public virtual void PlayStart() { }

		/// <summary>
		/// 稼働
		/// </summary>
		public virtual void SwitchOn() { }
		/// <summary>
		/// 停止
		/// </summary>
		public virtual void SwitchOff() { }

		/// <summary>
		/// 反映
		/// </summary>
		public virtual void SetOnState(bool onFlag) { }
		/// <summary>
		/// スイッチのトリガーが切れたか
		/// </summary>
		/// <returns></returns>
		public virtual bool IsSwitchTriggerOff()
		{
			// Default reports the trigger as still held; subclasses override to release it.
			return false;
		}

		/// <summary>
		/// 動かすギミックの設定
		/// </summary>
		/// <param name="mobile"></param>
		public virtual void SetMobile(MobileGimmick mobile) { }
		/// <summary>
		/// 使用できるか
		/// </summary>
		/// <returns></returns>
		public virtual bool IsAvailable()
		{
			// Default is always usable, so a mover waiting on a plain gimmick starts at once.
			return true;
		}
	}
}
