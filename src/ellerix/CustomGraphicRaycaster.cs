/*
 * Lets the inspector set the priority used when this raycaster's hits are ordered against those of
 * other raycasters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix{
public class CustomGraphicRaycaster : GraphicRaycaster
{
	[SerializeField]
	int m_Priority;

	public override int sortOrderPriority
	{
		get
		{
			return m_Priority;
		}
	}
}
}
