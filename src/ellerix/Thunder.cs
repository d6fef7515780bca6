/*
 * Flickers a set of lightning objects. Start picks a random index; then, every 0.01 to 0.09 s,
 * Update toggles the current object and RandomChange advances to the next index, wrapping at the
 * end, and shows only that object.
 */
using UnityEngine;

namespace ellerix
{
	public class Thunder : MonoBehaviour {

		[SerializeField]
		[HeaderAttribute("雷オブジェクト")]
		GameObject[] m_Thunders;

		//再生している雷
		GameObject m_Thunder;

		//切り替わり時間
		[HeaderAttribute("雷オブジェクト")]
		[SerializeField]
		float m_ChangeTimeMax;

		float m_ChangeTime;

		//点灯フラグ
		bool m_ChangeFlag;

		//切り替わっている雷のナンバー
		int m_ChangeNo;

		// Use this for initialization
		void Start () {

			m_ChangeNo = Random.Range (0, m_Thunders.Length);

			RandomChange ();
		}
		
		// Update is called once per frame
		void Update () {

			m_ChangeTime -= Time.deltaTime;

			if (m_ChangeTime <= 0) {
				// Random.Range with ints excludes the top, so the delay is 1 to 9 hundredths of a
				// second.
				m_ChangeTime = Random.Range(1, 10) / 100.0f;

				//切り替わりフラグを反転する
				if(m_ChangeFlag)
				{
					m_ChangeFlag = false;
				}
				else 
				{
					m_ChangeFlag = true;
				}

				//フラグを切り替えて
				m_Thunder.SetActive(m_ChangeFlag);

				RandomChange ();
			}

		}

		void RandomChange()
		{
			//次の雷に切り替える
			m_ChangeNo ++;

			//数を調整する
			if(m_ChangeNo >= m_Thunders.Length)
			{
				m_ChangeNo = 0;
			}


			//選ばれたナンバーでなければ非アクティブ
			for(int i = 0;i<m_Thunders.Length;i++)
			{
				if(i == m_ChangeNo)
				{
					m_Thunders[i].SetActive (true);
					m_Thunder = m_Thunders[i];
					
					// The shown object always resets the flag to lit, so the next toggle starts by
					// hiding it.
					m_ChangeFlag = true;
				}
				else
				{
					m_Thunders[i].SetActive (false);
				}
			}
		}
	}
}
