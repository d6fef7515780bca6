/*
 * On Init, activates GimmickManager's single goal object, hands it this marker, and hides the
 * marker.
 */
using UnityEngine;

namespace ellerix
{
	public class InfoGoal : BaseInfo
	{
		[Header("最後のゴールかどうか")]
		public GoalObject.GoalType type;

		protected override void Awake()
		{
			base.Awake();
			baseType = BaseInfoType.Gimmick;
		}

		public override void Init()
		{
			base.Init();

			var obj = GimmickManager.Instance.GetGoalObj();
			obj.Init(this);
			gameObject.SetActive(false);
		}

    }
}
