/*
 * One ranking row. Awake finds the ID image and the Min and Sec texts among the direct children.
 * SetID picks a crown sprite by rank index, and SetScore shows a time in seconds as minutes and
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix{
public class Rank : MonoBehaviour {
	//ランクを表す数値
	private Text rankMin;
	private Text rankSec;
	private Image rankID;

	[SerializeField]
	private Sprite[] crownList;

	// Use this for initialization
	void Awake () {
		rankID = transform.FindChild("ID").GetComponent<Image>();
		rankMin = transform.FindChild("Min").GetComponent<Text>();
		rankSec = transform.FindChild("Sec").GetComponent<Text>();
	}

	string numToStr(int value){
		// Pads to two digits, so 7 gives "07"; values of 100 or more keep all their digits.
		return (value/10).ToString() + (value%10).ToString();
	}

	public void SetScore(float score){
		// Scores above TimeMax show as "--" in both fields.
		if(score>TimeManager.Instance.TimeMax){
			rankMin.text = "--";
			rankSec.text = "--";
		}
		else{				
			// The cast comes first: 125.7 becomes 125, giving 2 minutes ("02") and 5 seconds
			// ("05").
			rankMin.text   = numToStr((int)score/60);
			rankSec.text   = numToStr((int)score%60);
			}
	}

	public void SetID(int id){
		rankID.sprite = crownList[id];
	}
}
}
