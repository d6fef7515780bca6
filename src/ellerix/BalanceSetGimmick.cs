/*
 * Pairs two child plates into a balance. Plates report mass changes here, and the set sends the
 * heavier plate to its bottom position and the lighter to its top.
 */
using UnityEngine;

namespace ellerix
{
	public class BalanceSetGimmick : Gimmick
	{
		[SerializeField]
		private BalancePlateGimmick plateA;
		[SerializeField]
		private BalancePlateGimmick plateB;

		protected override void Awake()
		{
			base.Awake();
			type = GimmickManager.GimmickType.BalanceSet;
			plateA = transform.FindChild( "PlateA" ).GetComponent<BalancePlateGimmick>();
			plateB = transform.FindChild( "PlateB" ).GetComponent<BalancePlateGimmick>();
		}

		public override void Init( InfoGimmick info )
		{
			base.Init( info );
			plateA.Init( info.Param.BalancePlateA );
			plateB.Init( info.Param.BalancePlateB );
		}

		public void StopPlates()
		{
			plateA.GimmickPhase = BalancePlateGimmick.Phase.Wait;
			plateB.GimmickPhase = BalancePlateGimmick.Phase.Wait;
			CheckBalance();
		}

		public void CheckBalance()
		{
			// With equal masses neither branch runs, so both plates keep their current phase;
			// after StopPlates that means standing still.
			if ( plateA.NowMass > plateB.NowMass ) {
				plateA.StartMoveDown();
				plateB.StartMoveUp();
				return;
			}
			if ( plateB.NowMass > plateA.NowMass ) {
				plateB.StartMoveDown();
				plateA.StartMoveUp();
				return;
			}
		}
	}
}
