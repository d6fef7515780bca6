/*
 * Forwards a button press, with its configured button type and SE, to TouchManager, unless two or
 * more touches are down or a popup is showing.
 */
using UnityEngine;
using ellerix;
using submit;

namespace ellerix
{
public class UIButton : MonoBehaviour
{
	[SerializeField]
	private SE m_SE;

	[SerializeField]
	private BaseUI.PushedButton m_ButtonType;

	public void PushButton()
	{
		if( 2 <= Input.touchCount )
		{
			return;
		}

		// PopupWindowがあったら処理.
		if( PopupWindow.Instance )
		{
			if( PopupWindow.Instance.IsPopupWindow() )
			{
				return;
			}
			else
			{
				PopupWindow.Instance.StopPopupWindow();
			}
		}

		// ボタン押された通知.
		TouchManager.Instance.SetPushButton( m_ButtonType, m_SE );
	}
}
}
