/*
 * Runs the title screen and shows one of two logo objects depending on GameData's EDFlag. Refresh
 * redraws the logo, stage list and world label together. PushButtonResume, which each stage button
 * calls on click, reports the Resume press to TouchManager and closes the inherited window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix
{
public class TitleUI : BaseUI
{
	private StageSelect stageSelect;
	private WorldLabel worldLabel;

	private GameObject logoI;
	private GameObject logoYou;

	#region MonoBehaviour Function

	protected override void AwakeThis()
	{
		stageSelect = GetComponentInChildren<StageSelect>();
		worldLabel = GetComponentInChildren<WorldLabel>();

		logoI = transform.FindChild( "TitleLogo/I" ).gameObject;
		logoYou = transform.FindChild( "TitleLogo/You" ).gameObject;
	}

	void Start()
	{
		UpdateLogo();
	}

	#endregion

	private void UpdateLogo()
	{
		if( Game.Instance.MyGameData.EDFlag )
		{
			logoYou.SetActive( true );
			logoI.SetActive( false );
		}
		else
		{
			logoI.SetActive( true );
			logoYou.SetActive( false );
		}
	}

	/// <summary>
	/// 「見た目が変わったかもね」を最新にする.
	/// </summary>
	public void Refresh()
	{
		UpdateLogo();

		stageSelect.UpdateContent();
		// Passes -1 as the stage number, which the label only uses when it shows numbers.
		worldLabel.UpdateSelect( -1 );
	}

	/// <summary>
	/// ゲームシーンに入る.
	/// </summary>
	public override void StartThis()
	{
		base.StartThis();
	}

	/// <summary>
	/// ボタンが押された.
	/// </summary>
	public void PushButtonResume()
	{
		// Clicks are ignored while the camera is scrolling.
		if( Game.Instance.ScrollCam.IsScrolling )
		{
			return;
		}

		// ボタンが押された.
		TouchManager.Instance.SetPushButton( PushedButton.Resume, SE.UI_ENTER );

		// ウィンドウを閉じる.
		if( window != null )
		{
			window.Close();
		}
	}
}
}
