/*
 * Runs a full-screen fade around a scene change driven by an AsyncOperation whose activation is
 * held back. A change request moves the state from NONE to FADE_IN. Update then raises the image
 * alpha over fadeTime and shows the loading object past the halfway point. Once the fade is full
 * and loading has reached 0.9, it destroys the other GameObjects and lets the new scene activate.
 * FADE_OUT waits for the load to finish, fades back to transparent and returns to NONE, and the
 * next Update then destroys the fade's parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace submit
{
	// フェードクラス
	public class Fade : MonoBehaviour
	{
		public Color fadeColor = Color.black;
		public float fadeTime = 0.5f;
		public GameObject loadingObj;

		private STATE mState = STATE.NONE;
		private STATE mPreState = STATE.NONE;
		
		private Color mColor = new Color();
		private GameTimer mFadeTimer;
		private AsyncOperation mAsync;
		private Image		mImage;

		public enum STATE
		{
			NONE,
			FADE_IN,
			LOAD_WAIT,
			FADE_OUT,
		};
				
		void Start()
		{
			// The parent is kept alive across the load and is also what NONE destroys, so this
			// component must sit under a parent object.
			DontDestroyOnLoad(transform.parent.gameObject);

			mFadeTimer = new GameTimer( fadeTime );
			
			mColor = fadeColor;
			mColor.a = 0.0f;

			mImage = GetComponentInChildren<Image>();
			
			loadingObj.SetActive(false);
		}

		void Update()
		{
			if (mState != mPreState)
			{
				mPreState = mState;
			}
			switch (mState)
			{
			// SceneManager requests a change right after instantiating, before the first Update,
			// so a fade only reaches this case once its work is done.
			case STATE.NONE:
				Destroy(transform.parent.gameObject);
				break;
			case STATE.FADE_IN:
				mFadeTimer.Update ();
				mColor.a = Mathf.Lerp (0.0f, 1.0f, mFadeTimer.timeRate);
				mImage.color = mColor;

				if (0.5f < mFadeTimer.timeRate
				    && loadingObj.activeSelf == false)
				{
					loadingObj.SetActive (true);
				}

				// With activation held back, progress stops at 0.9, so that value means everything
				// but activation has finished.
				if (mFadeTimer.IsTimeUp()
				    && mAsync.progress >= 0.9f)
				{
					//オブジェクトの全削除
					DestroyAll ();
					
					GC.Collect ();

					mState = STATE.FADE_OUT;
					mFadeTimer.Reset ();

					//----完了したら移行する----
					mAsync.allowSceneActivation = true;
				}
				break;
			case STATE.FADE_OUT:

				if( mAsync.isDone )
				{
					mFadeTimer.Update();
					
					loadingObj.SetActive( false );
					
					mColor.a = Mathf.Lerp(1.0f, 0.0f, mFadeTimer.timeRate);
					mImage.color = mColor;
					if( mFadeTimer.IsTimeUp() )
					{
						mState = STATE.NONE;
						mFadeTimer.Reset();
					}
				}
				break;
			}
			
		}
		
		/// <summary>
		/// フェード付きのシーン
		/// </summary>
		public void ChangeFadeScene( string sceneName )
		{
			// Requests made while a fade is running are ignored.
			if( STATE.NONE == mState )
			{
				mAsync = Application.LoadLevelAsync( sceneName );
				//----完了しても移行しない----
				mAsync.allowSceneActivation = false;
				mState = STATE.FADE_IN;
			}
		}
		
		/// <summary>
		/// 読み込み中の非同期処理を受け取ってフェード付きで遷移する
		/// </summary>
		public void ChangeFadeScene( AsyncOperation asyncOperation )
		{
			// The operation should arrive with activation held back; FADE_IN releases it only
			// after the fade completes.
			if( STATE.NONE == mState )
			{
				mAsync = asyncOperation;
				mState = STATE.FADE_IN;
			}
		}
		
		/// <summary>
		/// 非同期読み込み待ち
		/// </summary>
		IEnumerator LoadAsync(string nextScene)
		{
			mAsync = Application.LoadLevelAsync( nextScene );
			//----完了しても移行しない----
			mAsync.allowSceneActivation = false;
			
			while( 0.9F > mAsync.progress )
			{
				Debug.Log( "mAsync.isDone");
				yield return new WaitForEndOfFrame();
			}
			
			yield return mAsync;
		}
		
		/// <summary>
		/// オブジェクトの全削除
		/// </summary>
		private void DestroyAll ()
		{
			var objs = FindObjectsOfType<GameObject>();
			for( int i = 0; i < objs.Length; ++i )
			{
				// Survival is decided by name: any GameObject named like this object or its parent
				// is kept, and everything else is destroyed.
				if (objs [i].name != gameObject.name
				    && objs [i].name != transform.parent.name)
				{
					Destroy( objs[ i ] );
				}
			}
		}
		
		/// <summary>
		/// フェード用プリハブから外部のUtilityに受け渡し用。ヌルポ注意
		/// </summary>
		/// <returns>The rate.</returns>
		public float getRate()
		{
			// Before Start creates the timer this reports 0 instead of throwing.
			if (mFadeTimer == null) {
				return 0;
			}

			return mFadeTimer.timeRate;
		}
		
		/// <summary>
		/// フェード用プリハブから外部のUtilityに受け渡し用
		/// </summary>
		/// <returns>The state.</returns>
		public STATE getState()
		{
			return this.mState;
		}
		
		public void playStartSE()
		{
		}
	}
}
