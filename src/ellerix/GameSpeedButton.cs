/*
 * Raises the game speed through TimeManager while the button is held and restores normal speed on
 * release.
 */
using UnityEngine;

namespace ellerix{
public class GameSpeedButton : MonoBehaviour {
	
	[SerializeField]
	private SE m_SE;
	
	// ボタンを押した時の処理
	public void PushButton()
	{
		TimeManager.Instance.TimeScaleHighSpeed();
	}
	
	// ボタンを離したときの処理
	public void ReleaseButton()
	{
		TimeManager.Instance.TimeScaleNormalSpeed();
	}
}
}
