/*
 * Builds a horizontal row of stage buttons once in Awake, then shows only the unlocked ones for
 * the selected world. Update polls WorldManager's world counter. When it changes, UpdateContent
 * recomputes the number of playable stages, resizes the scroll content to match and toggles each
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ellerix
{
public class StageSelect : MonoBehaviour
{
	[SerializeField, Header("ボタンの間")]
	private float interval = 160.0f;

	private RectTransform content;

	private int selectWorld;

	private UnityEngine.UI.ScrollRect scrollRect;

	/// <summary>
	/// ステージボタンリスト.
	/// </summary>
	private List<StageButton> buttonList = new List<StageButton>();


	#region MonoBehaviour Function

	void Awake()
	{
		content = transform.FindChild( "ScrollRect/Content" ).GetComponent<RectTransform>();

		// 最大分確保.
		int max = 20;
		// Creates 21 buttons, numbered 0 to 20, at x = interval * (i + 2); with an interval of 160
		// that gives 320, 480 and so on.
		for( int i = 0 ; i < max + 1 ; i++ )
		{
			StageButton btn = LoadStageButton();
			btn.StageNum = i;
			btn.transform.localPosition = new Vector3( interval * ( i + 2 ), 0 );
			buttonList.Add( btn );
		}

		scrollRect = GetComponentInChildren<ScrollRect>();
	}
	private StageButton LoadStageButton()
	{
		// ロードして.
		GameObject stageButton = GameObject.Instantiate( Resources.Load( Constant.ResourcePath.PREFAB + "UI/Object/" + "StageButton" ) ) as GameObject;
		// 親に.
		stageButton.transform.SetParent( content );
		// スケールを戻して.
		stageButton.transform.localScale = Vector3.one;
		
		// 返す.
		return stageButton.GetComponent<StageButton>();
	}

	void Start()
	{
		selectWorld = WorldManager.Instance.WorldCounter;

		UpdateContent();
	}

	void Update()
	{
		// 何も変わってなかったらなにもしない.
		if( selectWorld == WorldManager.Instance.WorldCounter )
		{
			return;
		}

		selectWorld = WorldManager.Instance.WorldCounter;
		UpdateContent();
	}

	#endregion
	/// <summary>
	/// Content内のオブジェクトを更新.
	/// </summary>
	public void UpdateContent()
	{
		int max = 0;

		// Worlds before the last unlocked one show all their stages. With UnlockWorld 3, worlds 0
		// and 1 are full and world 2 shows UnlockStage buttons.
		if( selectWorld < Game.Instance.MyGameData.UnlockWorld - 1 )
		{
			// 開放ワールドよりナンバー低いのは全部解放.
			max = WorldManager.Instance.WorldList[selectWorld].StageList.Count;
		}
		else
		{
			max = Game.Instance.MyGameData.UnlockStage;
		}
		
		// サイズ変更.
		ResizeContent( max );

		// 表示非表示.
		foreach( StageButton button in buttonList )
		{
			if( button.StageNum < max )
			{
				button.gameObject.SetActive( true );
			}
			else
			{
				button.gameObject.SetActive( false );
			}
		}
	}

	private void ResizeContent( int maxStage )
	{
		Vector2 size = content.sizeDelta;
		// For 3 stages at an interval of 160, the width is (3 + 5) * 160 = 1280 and the x offset
		// is (3 - 1) * 80 = 160.
		size.x = ( maxStage + 5 ) * interval;
		content.sizeDelta = size;
		content.localPosition = new Vector3( ( maxStage - 1 ) * ( interval / 2.0f ), 0 );

		// Clears scroll momentum so the new offset is not carried away.
		scrollRect.velocity = Vector2.zero;
	}
}
}
