/*
 * Base for the game's screen panels. Awake caches the child buttons and window, then calls the
 * subclass hook AwakeThis. StartThis shows the panel, makes it TouchManager's current UI, opens
 * the window and enables the buttons. CloseUI locks the buttons and closes the window but leaves
 * the object active, while EndThis hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix{
public class BaseUI : MonoBehaviour {
	public enum PushedButton{
		None,
		Title,
		Retry,
		Pause,
		Resume,
		Ranking,
		Option,
		Twitter,
		Credit,
	}
	public PushedButton ButtonState{get{return m_PushedButton;}}
	protected PushedButton m_PushedButton = PushedButton.None;


	protected WindowUI window;
	public WindowUI Window{get{return window;}}

	//ボタンのリストを格納する
	private Button[] m_ButtonList;

	private void Awake(){
		// Cached once, so buttons added later or inactive at Awake are not switched by
		// ButtonActive.
		m_ButtonList = GetComponentsInChildren<Button>();
		window = GetComponentInChildren<WindowUI>();
		AwakeThis();
	}
	protected virtual void AwakeThis(){

	}

	public virtual void StartThis(){
		if(gameObject.activeSelf==false){
			gameObject.SetActive(true);
		}
		// Reset on every showing and hiding, so ButtonState reads None until something sets it
		// again.
		m_PushedButton = PushedButton.None;
		TouchManager.Instance.CurrentUI = this;
		if(window!=null){
			window.Open();
		}
		ButtonActive(true);
	}

	public virtual void EndThis(){
		gameObject.SetActive(false);
		m_PushedButton = PushedButton.None;
	}

	public void ButtonActive(bool active){
		foreach(Button btn in m_ButtonList){
			btn.interactable = active;
		}
	}

	public void CloseUI(){
		ButtonActive(false);
		if(window!=null){
			window.Close();
		}
	}

}
}
