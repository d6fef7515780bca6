/*
 * Turns the StagePrefabs list into Stage instances under this object. Awake instantiates each
 * non-null prefab, keeps its name, parks it off screen at (-352, -320) and records its Stage
 * component in StageList. Start then marks the last listed stage with the LastStage goal type and
 * every other stage with Normal.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
[System.Serializable]
public class World : MonoBehaviour
{
	#region variable device

	[SerializeField, Header("BGM")]
	private BGM worldBGM;
	public BGM WorldBGM{ get{ return worldBGM; } }

	[SerializeField, Header("キャラの見た目")]
	private Player.VisualType playerVisual;
	public Player.VisualType PlayerVisual{ get{ return playerVisual; } }

	[SerializeField, Header("名前")]
	private string worldName = "World";
	public string WorldName{ get{ return worldName; } }


	[SerializeField, Header("Resourcesフォルダ内のプレハブ")]
	public List<Stage> StagePrefabs = new List<Stage>();

	private List<Stage> stageList = new List<Stage>();
	public List<Stage> StageList { get { return stageList; } }
	#endregion
	

	#region MonoBehaviour Function
	
	void Awake()
	{
		// 画面外で待機.
		Vector3 pos = new Vector3( -352.0f, -320.0f, 0.0f );

		for( int i = 0 ; i < StagePrefabs.Count ; i++ )
		{
			// Null entries are skipped, so StageList can be shorter than StagePrefabs and the
			// indices of the two lists may differ.
			if( StagePrefabs[i] == null )
			{
				continue;
			}

			// インスタンシエイト.
			GameObject go = Instantiate( StagePrefabs[i].gameObject ) as GameObject;
			if( go == null )
			{
				Debug.LogError( name + ": Invalid stage data." );
				continue;
			}
			
			// 名前とか諸々設定.
			go.name = StagePrefabs[i].name;
			go.transform.parent = transform;
			go.transform.position = pos;

			// リストに登録.
			// Stores GetComponent's result directly, so a prefab without Stage adds null.
			stageList.Add( go.GetComponent<Stage>() );
		}
	}

	void Start()
	{
		// Start runs after every Awake, so the list is complete and each stage has already found
		// its goal object. With 4 stages, index 3 gets LastStage.
		for (int i = 0; i < stageList.Count; i++) 
		{
			// 最後のステージ(スペア)なら、必ず最後の扉に.
			GoalObject.GoalType gType = GoalObject.GoalType.Normal;
			if(i >= stageList.Count - 1)
			{
				gType = GoalObject.GoalType.LastStage;
			}
			// 扉を設定.
			stageList[i].SetGoalType(gType);
		}
	}

	#endregion
}
}
