/*
 * Ranking screen. Start creates one Rank row per ranking slot under the window, and UpdateData
 * fills each row with the crown and score of the selected stage in the current world. The left and
 * right handlers move selectStage, and CheckButton shows the Next and Prev arrows only where
 * another unlocked stage lies.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix{
public class RankingUI : BaseUI {
	private GameData gameData;

	[Header("各ランキングの間隔")]
	[SerializeField]
	private float rankInterval = 60;
	[Header("ランキングの座標オフセット")]
	[SerializeField]
	private Vector2 rankingOffset = Vector2.zero;

	/// <summary>
	/// Rows are created once in InitRanking and reused for every stage shown.
	/// </summary>
	List<Rank>rankingArray = new List<Rank>();


	WorldLabel worldLabel;
	int selectStage;
	GameObject next;
	GameObject prev;

	protected override void AwakeThis(){
		worldLabel = GetComponentInChildren<WorldLabel>();
		next = transform.FindChild("Window/Next").gameObject;
		prev = transform.FindChild("Window/Prev").gameObject;
	}

	void Start () {
		InitRanking();
	}

	public override void StartThis(){
		base.StartThis();
		selectStage = 0;
		worldLabel.UpdateSelect(selectStage);
		UpdateData();
	}

		//ランキングデータの初期化
	public void InitRanking()	{
		gameData = Game.Instance.MyGameData;
		for(int i=0;i<gameData.RankingMax;i++) {				
			GameObject obj = Instantiate(Resources.Load("ellerix/Prefabs/UI/Object/Rank")) as GameObject;
			obj.transform.SetParent(window.transform);
			// Rows stack downward from rankingOffset; with an interval of 60, row 2 sits 120 below
			// the first.
			obj.transform.localPosition = new Vector3(rankingOffset.x,rankingOffset.y+(-1) * rankInterval*i,0);
			obj.transform.localScale = Vector3.one;
			rankingArray.Add(obj.GetComponent<Rank>());
		}
		UpdateData();
	}

	public void PushRightButton(){
		selectStage++;
		int nowWorld = WorldManager.Instance.WorldCounter;
		int max = gameData.WorldRankList[nowWorld].RankList.Count;
		// Clamped to the stages in this world's ranking list: with 5 entries the index stops at 4,
		// and an empty list ends at 0 through the second check.
		if(selectStage>=max){
			selectStage=max-1;
		}
		if(selectStage<0){
			selectStage=0;
		}

		UpdateData();
		Sound.Play(SE.UI_ENTER);
	}
	public void PushLeftButton(){
		selectStage--;
		if(selectStage<0){
			selectStage=0;
		}
		UpdateData();
		Sound.Play(SE.UI_ENTER);
	}

	public void UpdateData()
	{
		// Does nothing until InitRanking has created the rows, so earlier calls are ignored.
		if(rankingArray.Count<=0){
			return;
		}
		int nowWorld = WorldManager.Instance.WorldCounter;

		for(int i=0;i<Game.Instance.MyGameData.RankingMax;i++)
		{
			rankingArray[i].SetID(i);
			rankingArray[i].SetScore(gameData.WorldRankList[nowWorld].RankList[selectStage].Scores[i]);
		}
		worldLabel.UpdateSelect(selectStage);

		CheckButton();
	}

	void CheckButton(){
		int unlockStage = 0;
		int nowWorld = WorldManager.Instance.WorldCounter;
		// Worlds before the last unlocked one have all their stages open; in the last unlocked
		// world only UnlockStage stages are open.
		if(nowWorld<Game.Instance.MyGameData.UnlockWorld-1){
			unlockStage = WorldManager.Instance.WorldList[nowWorld].StageList.Count;
		}else{
			unlockStage = Game.Instance.MyGameData.UnlockStage;
		}
		 
		next.SetActive(false);
		prev.SetActive(false);
		// With 3 unlocked stages, Next shows at stages 0 and 1 and hides at stage 2.
		if(selectStage<unlockStage-1){
			next.SetActive(true);
		}

		if(selectStage>0){
			prev.SetActive(true);
		}
	}


}
}
