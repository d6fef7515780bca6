/*
 * Plays the startup logo sequence while the next scene loads in the background with activation
 * held back. Start begins loading nextSceneName, sets a 60 fps target and counts a launch for
 * PopupWindow. Update is a state machine: the first logo shows for dispTime and fades out over
 * fadeoutTime. The second sprite then fades in over fadeoutTime and shows for dispTime, and the
 * last state hands the load to SceneManager for a faded switch. Pressing the mouse jumps straight
 * to that handover.
 */
using UnityEngine;

namespace submit
{
	public class LogoManager : MonoBehaviour
	{
		public Sprite fennefenSprite;
		public Sprite tukurenSprite;
		public float dispTime = 1.0f;
		public float fadeoutTime = 0.5f;

		public string nextSceneName = "submit_Launchar_tate";

		private enum STATE
		{
			FENNEFEN_LOGO_WAIT,		//メーカーロゴ表示中(待ち)
			FENNEFEN_FADE_OUT,		//メーカーロゴフェードアウト
			WAIT,					//次の画面の待ち時間
			TUKUREN_LOGO_WAIT,		//つくれんロゴ表示中(待ち)
			TUKUREN_FADE_OUT,		//つくれんロゴフェードアウト
		};
		private STATE mState = STATE.FENNEFEN_LOGO_WAIT;
		private STATE mPreState = STATE.FENNEFEN_LOGO_WAIT;

		private bool mIsChangeState = true;
		private GameTimer timer;
		private SpriteRenderer mSR;
		private bool mIsChangeScene = false;
		private AsyncOperation mAsync;

		void Start()
		{
			mSR = GetComponent<SpriteRenderer>();

			//----非同期でロード開始----
			mAsync = Application.LoadLevelAsync(nextSceneName);
			//----完了しても移行しない----
			mAsync.allowSceneActivation = false;	
			Application.targetFrameRate = 60;

			PopupWindow.AddLaunchCount();
		}
		void Update()
		{
			// mIsChangeState is true on the first frame and on the first Update after each state
			// change, so each case's setup block runs once.
			if (mState != mPreState)
			{
				mPreState = mState;
				mIsChangeState = true;
			}

			switch (mState)
			{
			case STATE.FENNEFEN_LOGO_WAIT:	//メーカーのロゴ表示中
				if (mIsChangeState)
				{
					mSR.sprite = fennefenSprite;
					mSR.color = AlphaChange(mSR.color, 1, 1);
					timer = new GameTimer(dispTime);
				}
				if (timer.Update())
				{
					mState = STATE.FENNEFEN_FADE_OUT;
				}
				break;
			case STATE.FENNEFEN_FADE_OUT:	//メーカー　フェードアウト
				if (mIsChangeState)
				{
					timer = new GameTimer(fadeoutTime);
				}
				timer.Update();
				mSR.color = AlphaChange(mSR.color, timer.timeInverseRate);
				if (timer.IsTimeUp())
				{
					mState = STATE.WAIT;
				}
				break;
			case STATE.WAIT:
				if (mIsChangeState)
				{
					mSR.sprite = tukurenSprite;

					timer = new GameTimer(fadeoutTime);
				}
				timer.Update();
				mSR.color = AlphaChange(mSR.color, timer.timeRate);
				if (timer.IsTimeUp())
				{
					mState = STATE.TUKUREN_LOGO_WAIT;
				}
				break;
			case STATE.TUKUREN_LOGO_WAIT:
				if (mIsChangeState)
				{
					mSR.color = AlphaChange(mSR.color, 1, 1);
					timer = new GameTimer(dispTime);
				}

				if (timer.Update())
				{
					mState = STATE.TUKUREN_FADE_OUT;
				}
				break;
			case STATE.TUKUREN_FADE_OUT:
				if (mIsChangeState)
				{
					if (!mIsChangeScene)
					{
						SceneManager.SceneChange(mAsync);
						mIsChangeScene = true;
					}
				}
				break;
			};
			mIsChangeState = false;


			//強制フェード
			if (Input.GetMouseButton(0) && (!mIsChangeScene))
			{
				// Holding the button calls this every frame; Fade ignores new requests while a
				// fade is already running.
				SceneManager.SceneChange(mAsync);
			}
		}

		private Color AlphaChange(Color color, float alpha, float maxAlpha = 1)
		{
			Color ret = color;
			ret.a = alpha * maxAlpha;
			return ret;
		}
	}
}
