/*
 * Plays and stops sounds in list order, one entry per call. Call passes the next PlayList entry's
 * name and setting ID to Sound.Play, and Stop passes the next StopList entry to Sound.StopByOrder.
 * Each list keeps its own cursor, which wraps back to the start, and Reset rewinds both cursors.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
public class AnimatorSoundPlayer : MonoBehaviour
{
	private int indexPlay;
	private int indexStop;

	[SerializeField, Header("再生するサウンド")]
	private List<AnimatorSoundSettings> PlayList = new List<AnimatorSoundSettings>();
	[SerializeField, Header("ストップするサウンド")]
	private List<AnimatorSoundSettings> StopList = new List<AnimatorSoundSettings>();


	#region MonoBehaviour Function

	void Awake()
	{
	}

	void Start()
	{
		indexPlay = 0;
		indexStop = 0;
	}

	#endregion

	public void Reset()
	{
		indexPlay = 0;
		indexStop = 0;
	}
	
	public void Call()
	{
		// An empty list leaves the cursor at 0, so this logs an error and plays nothing; the same
		// check guards Stop below.
		if( PlayList.Count <= indexPlay )
		{
			Debug.LogError( name + ": Sound not listed in PlayList." );
			return;
		}

		//効果音追加
		Sound.Play( PlayList[indexPlay].SoundName, PlayList[indexPlay].SettingID );

		// With three entries, successive calls play entries 0, 1 and 2, then wrap back to 0.
		indexPlay += 1;

		// 次まで行ったら戻る.
		if( PlayList.Count <= indexPlay )
		{
			indexPlay = 0;
		}
	}

	public void Stop()
	{
		if( StopList.Count <= indexStop )
		{
			Debug.LogError( name + ": Sound not listed in StopList." );
			return;
		}

		//効果音追加
		Sound.StopByOrder( StopList[indexStop].SoundName, StopList[indexStop].SettingID );

		indexStop += 1;

		// 次まで行ったら戻る.
		if( StopList.Count <= indexStop )
		{
			indexStop = 0;
		}
	}

	
	[System.Serializable]
	public class AnimatorSoundSettings
	{
		[SerializeField, Header("サウンド名")]
		public string SoundName = string.Empty;

		[SerializeField, Header("設定リストID")]
		public int SettingID;
	};
}
}
