/*
 * On Start, passes its own game object to GodPowerManager.SetGodPowerUI.
 */
using UnityEngine;

namespace ellerix
{
	public class GodPowerFrame : MonoBehaviour {
		

		// Use this for initialization
		void Start () {
			SingletonMonoBehaviour<GodPowerManager>.Instance.SetGodPowerUI(gameObject);
		}
	}
}
