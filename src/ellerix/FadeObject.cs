/*
 * Fades an image's alpha over time. Fade starts a timed fade and activates the image, Update ramps
 * the alpha every frame until the time runs out, and IsEnd or GetFadeState let callers poll for
 * the end. A new Fade call is ignored until the current fade has finished.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix{
public class FadeObject : MonoBehaviour {

	public Image FadeImage;
	public enum FADE_TYPE{
		NONE,
		FADE_IN,
		FADE_OUT,
	}

	FADE_TYPE mFadeType;

	Color mColor;
	private float m_FadeTime = 1.0f;
	private float workTime;
	void Start()
	{
		// The RGB of mColor stays at its zero default, so only the alpha ever changes.
		mColor.a = 0.0f;
		FadeImage.color = mColor;
	}

	// Update is called once per frame
	void Update () 
	{
		switch(mFadeType)
		{
			case FADE_TYPE.FADE_IN:
			workTime -= Time.deltaTime;
			// Alpha rises from 0 to 1 as workTime counts down; with fadeTime 0.5 and 0.2 s
			// elapsed, workTime is 0.3 and alpha is 1 - 0.3/0.5 = 0.4.
			mColor.a = 1.0f - workTime / m_FadeTime;
			if(workTime <= 0.0f)
			{
				mFadeType = FADE_TYPE.NONE;	
				workTime = 0.0f;
				mColor.a = 1.0f;
			}
			FadeImage.color = mColor;
			break;

			case FADE_TYPE.FADE_OUT:
			workTime -= Time.deltaTime;
			mColor.a = workTime / m_FadeTime ;
			if(workTime <= 0.0f)
			{
				mFadeType = FADE_TYPE.NONE;	
				workTime = 0.0f;
				mColor.a = 0.0f;
				// Only a finished fade-out hides the image; a finished fade-in leaves it opaque
				// and active.
				FadeImage.gameObject.SetActive(false);
			}
			FadeImage.color = mColor;
			break;

			default:
			break;
		}
	}

	//フェードコールバック
	public void Fade(FADE_TYPE fadeType, float fadeTime = 0.5f)
	{
		//フェードが終了していないなら無理
		if(mFadeType != FADE_TYPE.NONE)
		{
			return;
		}

		mFadeType = fadeType;
		// The duration goes into both fields: m_FadeTime as the divisor, workTime as the
		// countdown.
		workTime = m_FadeTime = fadeTime;
		FadeImage.gameObject.SetActive(true);

	}

	//フェード終了？
	public bool IsEnd()
	{
		return mFadeType == FADE_TYPE.NONE;
	}

	//今のフェードの状態を教えて
	public FADE_TYPE GetFadeState()
	{
		return mFadeType;
	}
}
}
