/*
 * Spins the object about Z at m_RollValue degrees per scaled second. Left adds to the angle, Right
 * subtracts and None leaves it still; ResetThis zeroes the angle and the rotation.
 */
using UnityEngine;


namespace ellerix
{
	//歯車クラス
	public class RollObject : MonoBehaviour {

		//回転方向
		public enum RollState
		{
			None,
			Left,
			Right
		}

		//回転量
		[HeaderAttribute("回転量")]
		[SerializeField]
		float m_RollValue = 100;

		//回転
		float m_Rotate;

		/// <summary>
		/// Defaults to None, so the object stays still until State is set.
		/// </summary>
		RollState m_State;

		//回転方向
		public RollState State {
			set{ m_State = value; }
		}

		// Use this for initialization
		void Start () {
			
		}

		// Update is called once per frame
		void Update () {
			if (m_State == RollState.Left) {
				m_Rotate += m_RollValue * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;
				//回転量を調整
				if(m_Rotate > 360)
				{
					m_Rotate -= 360;
				}
				
				transform.localRotation = Quaternion.AngleAxis (m_Rotate, Vector3.forward);
			} else if (m_State == RollState.Right) {
				
				m_Rotate -= m_RollValue * Time.deltaTime * SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

				//回転量を調整
				if(m_Rotate < 0)
				{
					m_Rotate += 360;
				}

				transform.localRotation = Quaternion.AngleAxis (m_Rotate, Vector3.forward);
			}

		}	

		public void ResetThis()
		{	
			m_Rotate = 0;
			m_State = RollObject.RollState.None;
			
			transform.localRotation = Quaternion.identity;
		}
	}
}
