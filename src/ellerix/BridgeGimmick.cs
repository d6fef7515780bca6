/*
 * Turns a bridge child about the z axis between its placed angle and a turned angle. Init derives
 * both angles. SetOnState snaps to one of them, while SwitchOn and SwitchOff start a timed turn
 * that Update carries out through the bridge's Rigidbody2D.
 */
using UnityEngine;

namespace ellerix
{
	public class BridgeGimmick : Gimmick
	{
		private InfoGimmick.BridgeType bridgeType;
		private bool isTurning;

		private float turnAngle;

		private Vector3 originAngle = Vector3.zero;

		private Transform childPost;
		private Rigidbody2D childBridge;

		[SerializeField, Header( "回転速度" )]
		private float turningTime = 0.5f;
		private float startTurn;
		private float endTurn;
		private float timer;

		public bool IsTurning {
			get { return isTurning; }
		}
		
		protected override void Awake()
		{
			childPost = transform.FindChild( "Sprite/Post" );
			childBridge = transform.FindChild( "Sprite/Bridge" ).GetComponent<Rigidbody2D>();
			
			type = GimmickManager.GimmickType.Bridge;
		}

		public override void Init( InfoGimmick newInfo )
		{
			base.Init( newInfo );
			
			transform.rotation = Quaternion.identity;
			originAngle = info.transform.localRotation.eulerAngles;
			bridgeType = info.Param.BridgeType;
			switch ( bridgeType ) {
			// Right subtracts BridgeAngle and Left adds it: placed at 0 with BridgeAngle 90, Right
			// gives -90 and Left gives 90.
			case InfoGimmick.BridgeType.Right:	turnAngle = originAngle.z - info.Param.BridgeAngle;	break;
			case InfoGimmick.BridgeType.Left:	turnAngle = originAngle.z + info.Param.BridgeAngle;	break;
			}
			childPost.gameObject.SetActive( info.Param.BridgePost );
			isTurning = false;
		}

		public override void SetOnState( bool onState = false )
		{
			if ( onState == true ) {
				childBridge.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, turnAngle ) );
			} else {
				childBridge.transform.localRotation = Quaternion.Euler( originAngle );
			}
		}

		public override void SwitchOn()
		{
			timer = 0;
			// Starts from the bridge's current angle, so switching mid-turn continues from where
			// it is.
			startTurn = childBridge.transform.eulerAngles.z;
			endTurn = turnAngle;
			isTurning = true;
		}
		public override void SwitchOff()
		{
			timer = 0;
			startTurn = childBridge.transform.eulerAngles.z;
			endTurn = originAngle.z;
			isTurning = true;
		}
		
		private void Update()
		{
			if ( isTurning == true ) {
				timer += Time.deltaTime * TimeManager.Instance.TimeScale;
				// LerpAngle takes the shorter way around, so 350 to 10 degrees turns through 20
				// degrees, not 340. The final MoveRotation lands exactly on endTurn.
				float angle = Mathf.LerpAngle( startTurn, endTurn, timer / turningTime );
				childBridge.MoveRotation( angle );
				
				// 回転終了判定
				if ( timer >= turningTime ) {
					timer = 0;
					childBridge.MoveRotation( endTurn );
					isTurning = false;
				}
			}
		}
	}
}
