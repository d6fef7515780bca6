/*
 * Static entry point that routes scene changes through one shared Fade component. Each SceneChange
 * overload first ensures a fade object exists, then passes on the request and returns that Fade.
 * The cached reference compares equal to null once its object is destroyed, so a new one is found
 * or created on the next change.
 */
using System;
using UnityEngine;

namespace submit
{
	/// <summary>
	/// Fadeを挿入するために自作のクラスでラップ。
	/// </summary>
	public static class SceneManager
	{
		//private
		private static Fade mFade = null;
		
		/// <summary>
		/// フェード付きのシーン
		/// </summary>
		/// <param name="sceneName">Scene name.</param>
		public static Fade SceneChange( string sceneName )
		{
			checkObject();
			
			mFade.ChangeFadeScene( sceneName );
			
			return mFade;
		}
		
		/// <summary>
		/// 非同期読み込みの完了を管理させる用。
		/// </summary>
		public static Fade SceneChange( AsyncOperation asyncOperation )
		{
			checkObject();
			
			mFade.ChangeFadeScene( asyncOperation );
			
			return mFade;
		}
		
		/// <summary>
		/// Fade用プリハブを配置
		/// </summary>
		private static void checkObject()
		{
			if (mFade == null) {
				// The name matches what Instantiate gives a clone of the prefab, so a fade that is
				// already running gets reused.
				GameObject go = GameObject.Find ("SUB_Fade(Clone)");
				if (go == null) {
					go = UnityEngine.Object.Instantiate (Resources.Load ("submit/Prefabs/SUB_Fade")) as GameObject;
				}
				mFade = go.GetComponentInChildren<Fade> ();
			}
		}
	}
}
