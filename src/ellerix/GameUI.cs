/*
 * In-game HUD panel. Each time it is shown, it asks every god power button to refresh its state.
 * On request it also shows or hides a "TapToStart" child overlay.
 */
using UnityEngine;

namespace ellerix{
public class GameUI : BaseUI {

	[SerializeField]
	private GameObject DispFrame;

	[SerializeField]
	private GodPowerButton[] m_GodPowerButton;

	private GameObject tapToStartUI;


	void Start () {
		// The overlay must be a direct child named TapToStart, or this lookup fails.
		tapToStartUI = transform.FindChild("TapToStart").gameObject;
	}

	public override void StartThis(){
			base.StartThis();
				
			foreach(var p in m_GodPowerButton){
				p.CheckButton();
		}
	}

	public override void EndThis(){
		base.EndThis();
	}

	public void StartTapToStart(){
		tapToStartUI.SetActive(true);
		// Showing the overlay also re-enables this panel's buttons.
		ButtonActive(true);
	}

	public void EndTapToStart(){
		tapToStartUI.SetActive(false);
	}
}
}
