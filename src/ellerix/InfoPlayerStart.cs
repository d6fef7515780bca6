/*
 * Marks the player start, adding nothing to BaseInfo except the gimmick base type.
 */
using UnityEngine;

namespace ellerix
{
	public class InfoPlayerStart : BaseInfo
    {
		protected override void Awake()
        {
			base.Awake();
			baseType = BaseInfoType.Gimmick;
        }
    }
}
