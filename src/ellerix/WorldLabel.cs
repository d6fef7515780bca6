/*
 * Shows the selected world's name, optionally followed by a stage number as a Roman numeral, plus
 * optional next and previous arrows. Update compares WorldManager's world counter with the last
 * value it saw and redraws when it changes. SelectUp and SelectDown only ask WorldManager to
 * scroll, so the redraw comes through that polling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix
{
public class WorldLabel : MonoBehaviour
{
	[SerializeField, Header("数字の表示")]
	private bool showNumber;

	[SerializeField, Header("矢印がある場合チェック")]
	private bool hasArrow;

	private Text label;
	public Text LabelText { get{ return label; } }

	private GameObject nextIcon;
	private GameObject prevIcon;

	private GameObject nextClickArea;
	private GameObject prevClickArea;


	/// <summary>
	/// Starts at 0, so polling does not redraw while the counter is still 0; until then the label
	/// changes only through UpdateSelect.
	/// </summary>
	private int nowSelect;

	#region MonoBehaviour Function

	void Awake()
	{
		// Arrow children are looked up only when hasArrow is set, and CheckArrow runs only under
		// the same flag.
		if( hasArrow )
		{
			nextIcon = transform.FindChild( "Next/Icon" ).gameObject;
			prevIcon = transform.FindChild( "Prev/Icon" ).gameObject;

			nextClickArea = transform.FindChild( "Next/ClickArea" ).gameObject;
			prevClickArea = transform.FindChild( "Prev/ClickArea" ).gameObject;
		}

		label = transform.FindChild( "Text" ).GetComponent<Text>();
	}

	void Update()
	{
		if( nowSelect == WorldManager.Instance.WorldCounter )
		{
			return;
		}
		nowSelect = WorldManager.Instance.WorldCounter;

		UpdateSelect( WorldManager.Instance.StageCounter );
	}

	#endregion
	/// <summary>
	/// 今選択されてるワールドを表示.
	/// </summary>
	/// <param name="stageNum">表示するステージNum.</param>
	public void UpdateSelect( int stageNum )
	{
		// ワールド名更新.
		label.text = WorldManager.Instance.WorldPrefabs[nowSelect].WorldName + " ";

		// 矢印があるなら.
		if( hasArrow )
		{
			CheckArrow();
		}

		// 数字があるなら.
		if( showNumber )
		{
			label.text += WorldManager.Instance.IntToRoman( stageNum );
		}
	}

	private void CheckArrow()
	{
		// 全非表示.
		nextIcon.SetActive( false );
		nextClickArea.SetActive( false );
		prevIcon.SetActive( false );
		prevClickArea.SetActive( false );

		// 次のワールドがあったら.
		if( nowSelect < Game.Instance.MyGameData.UnlockWorld - 1 )
		{
			// The next arrow is offered below the last unlocked world: with UnlockWorld 3, worlds
			// 0 and 1 get it.
			nextIcon.SetActive( true );
			nextClickArea.SetActive( true );
		}

		// 前のワールドがあったら.
		if( 0 < nowSelect )
		{
			prevIcon.SetActive( true );
			prevClickArea.SetActive( true );
		}
	}

	// 今選択中のワールドが変わる.
	public void SelectUp()
	{
		WorldManager.Instance.WorldScrollUp();
	}
	// 今選択中のワールドが変わる.
	public void SelectDown()
	{
		WorldManager.Instance.WorldScrollDown();
	}
}
}
