/*
 * Shows a review request dialog after a delay and stores the player's answer across launches in
 * PlayerPrefs. The state starts at FIRST, becomes LATE_POPUP on "later", and becomes
 * NO_POPUP_FOREVER on "yes" or "never". The launch counter grows with each AddLaunchCount call
 * until the state is NO_POPUP_FOREVER. A Display call arms a one-second wait only if the state
 * matches (FIRST for the high-score call, LATE_POPUP for the other) and at least POPUP_COUNT
 * launches were counted. Update then opens the native dialog through PopupUtility, resets the
 * counter and polls for the answer.
 */
using UnityEngine;

namespace submit
{
	public class PopupWindow : MonoBehaviour
	{
		public enum STATE {
			FIRST,
			LATE_POPUP,
			NO_POPUP_FOREVER,
		}

		private static PopupWindow mInstance;
		static private float POPUP_WAIT_TIME = 1f;
		static private int POPUP_COUNT = 1;

		private string title;
		private string mes;
		private string yes_str;
		private string late_str;
		private string no_forever_str;

		private string url = UrlToReview.url;
		static private string STATE_KEY = "submit_launch_key_state";
		static private string LAUNCH_COUNT_KEY = "submit_launch_key_count";
		public int mLaunchCount = 0;
		public int mState = (int)STATE.FIRST;

		private bool mIsPopup = false;
		private bool mIsPopupWait = false;
		private bool isPressYes = false;

		private GameTimer mTimer;

		static public PopupWindow Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<PopupWindow>();
				}
				return mInstance;
			}
		}

		void Start()
		{
			//iOSのバージョンに応じた文字設定
			if (PopupWindow.GetiOSVersion() < 7.0f)
			{
				title = UrlToReview.ios6Title;
				mes = UrlToReview.ios6Mes;
				yes_str = UrlToReview.ios6Yes;
				late_str = UrlToReview.ios6late;
				no_forever_str = UrlToReview.ios6no_forever;
			}
			else
			{
				title = UrlToReview.title;
				mes = UrlToReview.mes;
				yes_str = UrlToReview.yes;
				late_str = UrlToReview.late;
				no_forever_str = UrlToReview.no_forever;
			}

			mTimer = new GameTimer();
			mTimer.limitTime = POPUP_WAIT_TIME;
			mTimer.SetFullTime();

			mState = PlayerPrefs.GetInt(STATE_KEY, (int)STATE.FIRST);
			mLaunchCount = PlayerPrefs.GetInt(LAUNCH_COUNT_KEY, 0);
		}

		static public void AddLaunchCount()
		{
			// Static so it can run before any instance exists; it works on PlayerPrefs directly,
			// and an instance reads the stored values in its Start.
			STATE state = (STATE)PlayerPrefs.GetInt(STATE_KEY, (int)STATE.FIRST);
			if (STATE.NO_POPUP_FOREVER == state)
			{
				return;
			}

			int count = PlayerPrefs.GetInt(LAUNCH_COUNT_KEY, 0);
			count++;
			PlayerPrefs.SetInt(LAUNCH_COUNT_KEY, count);
		}

		public void DisplayPopupWindow() {
			if (mState != (int)STATE.LATE_POPUP)
			{
				return;
			}

			if (mLaunchCount >= POPUP_COUNT)
			{
				mIsPopupWait = true;
				mIsPopup = false;
				mTimer.Reset();
			}
		}

		public void DisplayPopupWindowHighScore()
		{
			if (mState != (int)STATE.FIRST)
			{
				return;
			}
			if (mLaunchCount >= POPUP_COUNT)
			{
				mIsPopupWait = true;
				mIsPopup = false;
				mTimer.Reset();
			}
		}
		public void StopPopupWindow()
		{
			mIsPopupWait = false;
			mIsPopup = false;
			mTimer.Reset();
		}

		public bool IsPopupWindow()
		{
			return mIsPopup;
		}
		static public float GetiOSVersion()
		{
			// Returns a fixed 10, so Start selects the non-ios6 strings.
			return 10.0f;
		}

		void Update()
		{
			if (mIsPopupWait)
			{
				if (mTimer.Update())
				{
					//ウインドウ表示
					mIsPopup = true;
					mIsPopupWait = false;
					PopupUtility.OpenPopupWindow(title, mes, yes_str, late_str, no_forever_str);

					//値をリセット
					mLaunchCount = 0;
					PlayerPrefs.SetInt(LAUNCH_COUNT_KEY, 0);
				}
				else if (Input.GetButtonDown("Fire1"))
				{
					// Fire1 during the wait cancels this popup without resetting the stored launch
					// count.
					mIsPopup = false;
					mIsPopupWait = false;
					mTimer.Reset();
				}
			}

			if( !mIsPopup) { return; }

			PopupUtility.RESULT result = PopupUtility.getResult();
			switch(result) {
			case PopupUtility.RESULT.NONE:
				break;
			case PopupUtility.RESULT.YES:
				// isPressYes keeps the URL from opening twice; nothing on this instance clears it.
				if (isPressYes) { return; }
				isPressYes = true;
				Application.OpenURL(url);
				mIsPopup = false;
				mState = (int)STATE.NO_POPUP_FOREVER;
				PlayerPrefs.SetInt(STATE_KEY, mState);
				break;
			case PopupUtility.RESULT.NO_LATE:
				mIsPopup = false;
				mState = (int)STATE.LATE_POPUP;
				PlayerPrefs.SetInt(STATE_KEY, mState);
				break;
			case PopupUtility.RESULT.NO_FORVER:
				mIsPopup = false;
				mState = (int)STATE.NO_POPUP_FOREVER;
				PlayerPrefs.SetInt(STATE_KEY, mState);
				break;
			}
		}
	}
}
