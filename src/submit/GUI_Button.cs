/*
 * Makes a sprite with a 2D collider act as a button under GUICamera. On press it finds a collider
 * under the pointer that bears this object's name and, if that collider is its own, shrinks it by
 * PushScale. On release it restores scale and colour, and sends OnTap to its own GameObject only
 * if the pointer is still over that collider.
 */
using UnityEngine;

namespace submit
{
	[RequireComponent(typeof(BoxCollider2D))]
	[RequireComponent(typeof(SpriteRenderer))]
	public class GUI_Button : MonoBehaviour
	{
		public Camera GUICamera;
		public float PushScale;

		[HideInInspector]
		public Color defaultColor;

		private Collider2D mGotButton;
		private bool mIsPush;
		private Vector3 mPushScale;

		public enum UISound
		{
			UI_ENTER,
			UI_CANCEL,
		}
		
		void Awake()
		{
			defaultColor = GetComponent<SpriteRenderer>().color;
			mPushScale = transform.localScale * PushScale;
		}
		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Vector3 position = GUICamera.ScreenToWorldPoint(Input.mousePosition);
				Collider2D[] hitobjs = Physics2D.OverlapPointAll(position);
				foreach (Collider2D hitobj in hitobjs)
				{
					if (hitobj.name == gameObject.name)
					{
						mGotButton = hitobj;
					}
				}
				
				if (object.Equals(mGotButton, gameObject.GetComponent<Collider2D>()))
				{
					mGotButton.transform.localScale = mPushScale;
					Color tmpColor = mGotButton.gameObject.GetComponent<SpriteRenderer>().color;
					mGotButton.gameObject.GetComponent<SpriteRenderer>().color = tmpColor;
					mIsPush = true;
				}
			}
			if (Input.GetMouseButtonUp(0) && mIsPush)
			{
				// Dividing by PushScale recovers the Awake scale, e.g. 2 × 0.9 = 1.8, then 1.8 /
				// 0.9 = 2, so PushScale must be non-zero.
				mGotButton.transform.localScale = mPushScale / PushScale;
				mGotButton.gameObject.GetComponent<SpriteRenderer>().color = defaultColor;
				
				Vector3 position = GUICamera.ScreenToWorldPoint(Input.mousePosition);
				Collider2D hitobj = Physics2D.OverlapPoint(position);
				mIsPush = false;
				if (object.Equals(mGotButton, hitobj))
				{
					SendMessage("OnTap");
				}
				mGotButton = null;
			}
		}


	}
}
