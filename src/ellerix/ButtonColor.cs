/*
 * Tints this object's Image with the parent Button's pressed color only while the pointer is both
 * held down and inside. Otherwise it shows the normal color. The four button methods only record
 * flags, and Update applies the matching color every frame.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ellerix{
public class ButtonColor : MonoBehaviour {
	Image img;
	Color normalColor;
	Color pressedColor;

	private bool isPressed;
	private bool isEnter;


	// Use this for initialization
	void Awake () {
		img = GetComponent<Image>();

	}

	void Start(){
		//buttonから値を取ってくる
		Button btn = GetComponentInParent<Button>();
		// Without a Button among the parents, both colors keep their all-zero default.
		if(btn!=null){	
			normalColor = btn.colors.normalColor;
			pressedColor = btn.colors.pressedColor;
		}
		isPressed = false;
		isEnter = false;
	}

	public void ButtonDown(){
		isPressed = true;
	}

	public void ButtonUp(){
		isPressed = false;
	}

	public void ButtonEnter(){
		isEnter = true;
	}

	public void ButtonExit(){
		isEnter = false;
	}

	void Update(){
		if(isPressed && isEnter){
			SetPressedColor();
		}
		else{
			SetNormalColor();
		}
	}

	void SetPressedColor(){
		if(img==null) return;
		img.color = pressedColor;
	}

	void SetNormalColor(){
		if(img==null) return;
		img.color = normalColor;
	}
}
}
