/*
 * Labels a stage-select button with its stage number as a Roman numeral and routes clicks to the
 * parent TitleUI's PushButtonResume. SetStageNum copies the number into WorldManager's stage
 * counter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix
{
public class StageButton : MonoBehaviour
{
	[SerializeField, Header("ステージID (Read-only)")]
	private int stageNum;

	/// <summary>
	/// ボタンのクリック判定用.
	/// </summary>
	private Button btn;

	public int StageNum
	{
		get { return stageNum; }
		set { stageNum = value; }
	}


	#region MonoBehaviour Function

	void Awake()
	{
		btn = GetComponent<Button>();
	}

	void Start()
	{
		// This runs in Start, so a StageNum set right after instantiation is already in place.
		UpdateLabel();

		btn.onClick.AddListener( GetComponentInParent<TitleUI>().PushButtonResume );
	}

	#endregion
	/// <summary>
	/// 表示ラベルを更新.
	/// </summary>
	private void UpdateLabel()
	{
		Text label = GetComponentInChildren<Text>();
		label.text = WorldManager.Instance.IntToRoman( stageNum );
	}

	public void SetStageNum()
	{
		WorldManager.Instance.StageCounter = stageNum;
	}
}
}
