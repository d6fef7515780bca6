/*
 * Represents one stage instance. Awake reads its start and goal markers, collects every BaseInfo
 * child, adds a StageMask child and hides the stage. Init shows it again, reactivates all children
 * and re-initializes each BaseInfo. Reset(delay) starts a countdown that Update uses to hide the
 * stage once the delay passes, while Reset() hides it at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
public class Stage : MonoBehaviour
{
	/// <summary>
	/// QTスタート位置.
	/// </summary>
	private Vector3 startPos;
	public Vector3 StartPos{ get{ return transform.TransformPoint( startPos ); } }

	/// <summary>
	/// Goal位置.
	/// </summary>
	private Vector3 goalPos;
	public Vector3 GoalPos{ get{ return transform.TransformPoint( goalPos ); } }

	/// <summary>
	/// ゴールオブジェクト.
	/// </summary>
	private InfoGoal goalObj;
	
	/// <summary>
	/// マスク.
	/// </summary>
	private GameObject stageMask;
	
	/// <summary>
	/// 出して何秒後にけすか.
	/// </summary>
	private float delayTime;
	
	/// <summary>
	/// 経過時間.
	/// </summary>
	private float timer;


	#region MonoBehaviour Function

	void Awake()
	{
		// BaseInfoだけとってくる.
		startPos = GetComponentInChildren<InfoPlayerStart>().transform.position;
		goalObj = GetComponentInChildren<InfoGoal>();
		goalPos = goalObj.transform.position;

		// BaseInfoをリストに加える.
		foreach( BaseInfo info in GetComponentsInChildren<BaseInfo>() )
		{
			infoList.Add( info );
		}

		// マスク.
		stageMask = Instantiate( Resources.Load( Constant.ResourcePath.STAGE + "Misc/StageMask" ) ) as GameObject;
		// ステージの親に.
		stageMask.transform.SetParent( transform );

		// 使うまで非表示.
		gameObject.SetActive( false );
	}

	#endregion

	
	/// <summary>
	/// This initializer runs when the object is created, before Awake fills the list, so the list
	/// exists even though it is declared below Awake.
	/// </summary>
	private List<BaseInfo> infoList = new List<BaseInfo>();

	
	/// <summary>
	/// ステージデータ系を初期化.
	/// </summary>
	public void Init( bool showMask = true )
	{
		// 表示.
		gameObject.SetActive( true );

		// 子リセット.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive( true );
		}

		// The child loop above also reactivated the mask, so hiding it has to come after that
		// loop.
		if( !showMask )
		{
			stageMask.gameObject.SetActive( false );
		}

		// オブジェクトリスト更新.
		foreach( BaseInfo info in infoList )
		{
			info.Init();
		}

        // Cancels any pending hide started by Reset(delay).
        delayTime = 0f;
	}


	#region Update Function
	
	void Update()
	{
		// マスク処理.
		if( 0 < delayTime )
		{
			// A delay of 0 means no countdown. Reset(2) hides the stage on the first frame where
			// the accumulated time passes 2 seconds.
			timer += Time.deltaTime;
			
			// 外す時間になった.
			if( timer > delayTime )
			{
				// ステージ非表示.
				gameObject.SetActive( false );
				delayTime = 0;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// タイマーリセット.
	/// </summary>
	/// <param name="delay"></param>
	public void Reset( float delay )
	{
		delayTime = delay;
		timer = 0;
	}

	/// <summary>
	/// タイマーリセット.
	/// </summary>
	public void Reset()
	{
		delayTime = 0;

		// ステージ非表示.
		gameObject.SetActive( false );
	}

	public void SetGoalType(GoalObject.GoalType goalType)
	{
		goalObj.type = goalType;
	}
}
}
