/*
 * Holds tuning values as serialized asset fields with read-only getters. They cover movement and
 * gravity, ground angle thresholds and ray length, cannon speed, the wind, thunder and water god
 * powers, turning wait times, and velocity interpolation. Initial field values are only defaults
 * that values saved in the asset replace, and no getter clamps or checks what it returns.
 */
using UnityEngine;

namespace ellerix
{	
	/// <summary>
	/// 開発時に必要なスクリプタブルオブジェクト.
	/// </summary>
	public class PhysicsSettings : ScriptableObject
	{
		//ステージに飛ばすRayの長さ.
		[Header("ステージに飛ばすレイの長さ")]
		[SerializeField]
		private float stageRayDistance;
		
		
		//重力.
		[Header("重力")]
		[SerializeField]
		private float gravity = -0.05f;

		//移動スピード.
		[Header("基本の移動スピード")]
		[SerializeField]
		private float baseMoveSpeed = 1.0f;

		//平地判定をする角角.
		[Header("平地とみなす角度")]
		[SerializeField]
		private float planeAngle = 4.0f;
	
		//坂判定をする角角.
		[Header("坂とみなす角度")]
		[SerializeField]
		private float slopeAngle = 50;

		//大砲の移動速度.
		[Header("大砲の移動速度")]
		[SerializeField]
		private float cannonMoveSpeed = 2.0f;

		//風の力.
		[Header("風の力")]
		[SerializeField]
		private float godPowerWindForce = 100;

		//風の力の上昇時間.
		[Header("風の力の上昇時間")]
		[SerializeField]
		private float godPowerWindRiseTime = 0.5f;

		//風の力の滞空時間.
		[Header("風の力の滞空時間")]
		[SerializeField]
		private float godPowerWindHoveringTime = 0.5f;

		//風の力で空中にいる時の減速率.
		[Header("風の力で空中にいる時の減速率")]
		[SerializeField]
		private float godPowerWindDecay = 0.4f;

		//風(上昇時)の羽ばたき速度.
		[Header("風(上昇時)の羽ばたき速度")]
		[SerializeField]
		private float windRiseWingSpeed = 6.0f;

		//風(滞空時)の羽ばたき速度.
		[Header("風(滞空時)の羽ばたき速度")]
		[SerializeField]
		private float windHoveringWingSpeed = 5.0f;

		//風(落下時)のフォロースルータイム.
		[Header("風(落下時)のフォロースルータイム")]
		[SerializeField]
		private float windFallWingSpeedFollowTime = 5.0f;

		//風(落下後)に発生させる振り向き無効時間.
		[Header("風(落下後)に発生させる振り向き無効時間.")]
		[SerializeField]
		private float windAfterReverseWaitTime = 1.0f;

		//風(落下後)に振り返る際、落下時間が長かった場合は振り返り無効時間をもうけなくするための時間.
		[Header("風(落下後)に振り返る際、落下時間が長かった場合は振り返り無効時間をもうけなくするための時間")]
		[SerializeField]
		private float windAfterReverseInvalidTime = 1.0f;

		//雷にあたって停止する時間.
		[Header("雷にあたって停止する時間")]
		[SerializeField]
		private float godPowerThunderStopTime = 2.0f;

		//雷で痺れてるときの羽ばたき速度.
		[Header("雷で痺れている時の羽ばたき速度.")]
		[SerializeField]
		private float godPowerThunderWingSpeed = 5;

		//雷でゆれる間隔.
		[Header("雷でゆれる速さ")]
		[SerializeField]
		private float godPowerThunderSwayCycle = 50;

		//雷でゆれる深さ.
		[Header("雷でゆれる幅")]
		[SerializeField]
		private float godPowerThunderSwayWidth = 4;

		//神の力(雨)の効果時間.
		[Header("神の力(雨)の効果時間")]
		[SerializeField]
		private float godPowerWaterTime = 2.0f;

		//成長中の木に乗っているかどうかの判定の調整値.
		[Header("成長中の木に乗っているかどうかを判定するための調整値")]
		[SerializeField]
		private float growIvyStopRate = 0.8f;

		//次に振り向くまでの時間.
		[Header("一度振り向いてからもう一度振り向くまでの待機時間.")]
		[SerializeField]
		private float reverseWaitTime = 1.0f;

		//補完時間.
		[Header("速度補間を行う秒数")]
		[SerializeField]
		private float lerpVelocityTime = 1.0f;

		//補完率.
		[Header("速度補間率")]
		[SerializeField]
		private float lerpVelocityRate = 0.06f;
	
	
		/// <summary>
		/// Negative by default (-0.05), and BaseVelocity uses it as the y part.
		/// </summary>
		public float Gravity{get{return gravity;}}
		public float BaseMoveSpeed{get{return baseMoveSpeed;}}
		/// <summary>
		/// The default thresholds are 4 for PlaneAngle and 50 for SlopeAngle. Nothing here keeps
		/// PlaneAngle below SlopeAngle.
		/// </summary>
		public float PlaneAngle{get{return planeAngle;}}
		public float SlopeAngle{get{return slopeAngle;}}
		/// <summary>
		/// The field has no initializer, so this is 0 unless the asset sets it.
		/// </summary>
		public float StageRayDistance{get{return stageRayDistance;}}
		/// <summary>
		/// Built as a new Vector2 on every read, x from baseMoveSpeed and y from gravity. With the
		/// defaults it is (1.0, -0.05).
		/// </summary>
		public Vector2 BaseVelocity{get{ return new Vector2(baseMoveSpeed,gravity);}}
		/// <summary>
		/// Defaults to 2.0, twice the default base move speed.
		/// </summary>
		public float CannonMoveSpeed{get{return cannonMoveSpeed;}}
		public float GodPowerWindForce{get{return godPowerWindForce;} }
		/// <summary>
		/// Rise and hovering times both default to 0.5.
		/// </summary>
		public float GodPowerWindRiseTime{get{return godPowerWindRiseTime;} }
		public float GodPowerWindHoveringTime{get{return godPowerWindHoveringTime;} }
		/// <summary>
		/// Defaults to 0.4.
		/// </summary>
		public float GodPowerWindDecay{get{return godPowerWindDecay;} }
		/// <summary>
		/// Rise and hovering wing speeds default to 6.0 and 5.0.
		/// </summary>
		public float WindRiseWingSpeed{get{return windRiseWingSpeed; } }
		public float WindHoveringWingSpeed{get{return windHoveringWingSpeed; } }
		public float WindFallWingSpeedFollowTime{get{return windFallWingSpeedFollowTime; } }
		/// <summary>
		/// WindAfterReverseWaitTime and WindAfterReverseInvalidTime both default to 1.0, but they
		/// are separate fields and can be tuned independently.
		/// </summary>
		public float WindAfterReverseWaitTime{get{return windAfterReverseWaitTime; } }
		public float WindAfterReverseInvalidTime{get{return windAfterReverseInvalidTime; } }
		/// <summary>
		/// Defaults to 2.0.
		/// </summary>
		public float GodPowerThunderStopTime{get{return godPowerThunderStopTime; } }
		public float GodPowerThunderWingSpeed{get{ return godPowerThunderWingSpeed; } }
		/// <summary>
		/// Cycle and width default to 50 and 4.
		/// </summary>
		public float GodPowerThunderSwayCycle{get{ return godPowerThunderSwayCycle; } }
		public float GodPowerThunderSwayWidth{get{ return godPowerThunderSwayWidth; } }
		/// <summary>
		/// Defaults to 2.0.
		/// </summary>
		public float GodPowerWaterTime{get{ return godPowerWaterTime; } }
		/// <summary>
		/// Defaults to 0.8.
		/// </summary>
		public float GrowIvyStopRate{get{ return growIvyStopRate; } }
		/// <summary>
		/// Defaults to 1.0, the same as WindAfterReverseWaitTime, but it is a separate field.
		/// </summary>
		public float ReverseWaitTime{get{ return reverseWaitTime; } }
		public float LerpVelocityTime{get{ return lerpVelocityTime; } }
		/// <summary>
		/// The defaults are 0.06 for the rate and 1.0 for LerpVelocityTime.
		/// </summary>
		public float LerpVelocityRate{get{ return lerpVelocityRate; } }
	}
}
