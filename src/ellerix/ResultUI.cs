/*
 * Drives the clear-result screen. AwakeThis finds the window's child objects once, and StartThis
 * picks which of the next and heaven buttons to show, then refreshes the world label from
 * WorldManager's current counters. The time setters write two-digit text, and GetTweetMessage
 * builds share text from WorldManager and TimeManager values. CheckNewRecord shows the record
 * badge and, on a world's last stage, the popups.
 */
using UnityEngine;
using UnityEngine.UI;
using submit;

namespace ellerix
{
public class ResultUI : BaseUI
{
	[SerializeField, Header("時間テキスト")]
	private Text m_Minutes;
	[SerializeField]
	private Text m_Second;

	public int Minutes
	{
		// Writes the tens digit, then the ones digit: 7 gives "07" and 42 gives "42". Values of
		// 100 or more keep all leading digits in the tens part, so 125 gives "125".
		set { m_Minutes.text = ( value / 10 ).ToString() + ( value % 10 ).ToString(); }
	}
	public int Second
	{
		set { m_Second.text = ( value / 10 ).ToString() + ( value % 10 ).ToString(); }
	}

	private GameObject newRecord;
	private GameObject nextButton;
	private GameObject heavenButton;

	private Text nextButtonLabel;
	private WorldLabel worldLabel;

	#region MonoBehaviour Function

	protected override void AwakeThis()
	{
		worldLabel = GetComponentInChildren<WorldLabel>();

		newRecord = transform.FindChild( "Window/NewRecord" ).gameObject;
		nextButton = transform.FindChild( "Window/NextButton" ).gameObject;
		heavenButton = transform.FindChild( "Window/HeavenButton" ).gameObject;

		nextButtonLabel = nextButton.GetComponentInChildren<Text>();
	}

	#endregion

	public override void StartThis()
	{
		base.StartThis();

		// 次や天国ボタンをチェック.
		CheckButton();

		worldLabel.UpdateSelect( WorldManager.Instance.StageCounter );
	}
	public override void EndThis()
	{
		base.EndThis();
	}

	public string GetTweetMessage()
	{
		string message = "無料アプリ『I AM GOD』の";
		message += "【" + WorldManager.Instance.NowWorldName;
		message += " " + WorldManager.Instance.StageRoman + "】";
		message += "を";
		message += TimeManager.Instance.TextMinutes + "分";
		message += TimeManager.Instance.TextSecond + "秒";
		message += "でクリアしました！\n";
		message += "神の力で、自動で動く主人公をゴールまで導くパズルアクション！\n\n";
		message += "公式→http://game.example/ #つくれん #IamGOD #GameStudio";

		return message;
	}

	/// <summary>
	/// 「次の～」ボタンと「戻る」ボタンのどっちを表示するか確認.
	/// </summary>
	public void CheckButton()
	{
		int stage = WorldManager.Instance.StageCounter;
		int world = WorldManager.Instance.WorldCounter;
		int maxStage = WorldManager.Instance.MaxStage;
		int maxWorld = WorldManager.Instance.MaxWorld;

		// With MaxStage 5, stages 0 to 3 offer the next stage. Stage 4 falls through to the world
		// check, and the last stage of the last world shows the heaven button instead.
		if( stage < maxStage - 1 )
		{
			// 「次のステージ」を表示.
			nextButtonLabel.text = "Next Stage";
			nextButton.SetActive( true );
			heavenButton.SetActive( false );
		}
		else if( world < maxWorld - 1 )
		{
			// 「次のワールド」を表示.
			nextButtonLabel.text = "Next World";
			nextButton.SetActive( true );
			heavenButton.SetActive( false );
		}
		else
		{
			// 「天国」が表示.
			nextButtonLabel.text = "Heaven";
			nextButton.SetActive( false );
			heavenButton.SetActive( true );
		}
	}


	/// <summary>
	/// ハイスコア表示.
	/// </summary>
	public void CheckNewRecord( int rank )
	{
		int stage = WorldManager.Instance.StageCounter;
		int maxStage = WorldManager.Instance.MaxStage;

		if( rank <= 1 )
		{
			newRecord.SetActive( true );

			if( stage == maxStage - 1 )
			{
				PopupWindow.Instance.DisplayPopupWindowHighScore();
			}
		}
		else
		{
			newRecord.SetActive( false );
		}

		// On the last stage this popup is shown whether or not a record was set. When a record was
		// set, it comes after the high-score popup.
		if( stage == maxStage - 1 )
		{
			PopupWindow.Instance.DisplayPopupWindow();
		}
	}
	/// <summary>
	/// ボタンを押した時の挙動(「おわる」).
	/// </summary>
	public void ButtonPush()
	{
		if( PopupWindow.Instance )
		{
			// While the popup reports that it is showing, the press is ignored; otherwise the
			// popup is stopped.
			if( PopupWindow.Instance.IsPopupWindow() )
			{
				return;
			}
			else
			{
				PopupWindow.Instance.StopPopupWindow();
			}
		}
	}
}
}
