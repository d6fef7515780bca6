/*
 * Holds the target frame rate and the screen width and height as serialized asset fields with
 * read-only getters. The initial values of 60, 960 and 640 are only defaults, and any values saved
 * in the asset replace them.
 */
using UnityEngine;

namespace ellerix
{
	/// <summary>
	/// 開発時に必要なスクリプタブルオブジェクト.
	/// </summary>
	public class BuildSettings : ScriptableObject
	{
		//目標とするフレームレート.
		[Header("目標とするフレームレート")]
		[SerializeField]
		private int frameRate = 60;
		
		//このゲームに割り当てられた画面の横幅を取得する.
		[Header("スクリーンの横幅")]
		[SerializeField]
		private int screenWidth = 960;
		
		//このゲームに割り当てられた画面の縦幅を取得する.
		[Header("スクリーン高さ")]
		[SerializeField]
		private int screenHeight= 640;
		
		public int FrameRate{get{return frameRate;}}
		public int ScreenWidth{get{return screenWidth;}}
		public int ScreenHeight{get{return screenHeight;}}
	}
}
