using UnityEngine;

namespace submit
{
	/// <summary>
	/// Tells whether the last frame took so long that frames were skipped, so that the game can
	/// hold its moving objects while that lasts (ellerix.TimeManager pauses every Pauser).
	/// Made on first use when the scene holds none, so Instance is never null.
	/// </summary>
	public class FrameSkipManager : MonoBehaviour
	{
		/// <summary>
		/// A frame longer than this [sec] counts as skipped; 0.1 is six frames at 60 fps.
		/// </summary>
		static private float SKIP_TIME = 0.1f;

		static private FrameSkipManager mInstance;

		private bool mIsFrameSkip = false;

		public bool isFrameSkip { get { return mIsFrameSkip; } }

		static public FrameSkipManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<FrameSkipManager>();
				}
				if (mInstance == null)
				{
					mInstance = new GameObject("FrameSkipManager").AddComponent<FrameSkipManager>();
				}
				return mInstance;
			}
		}

		void Update()
		{
			mIsFrameSkip = (Time.deltaTime > SKIP_TIME);
		}
	}
}
