/*
 * Slides a window vertically. Open snaps it to 640 above centre and moves it to centre, and Close
 * moves it from centre to 640 below, each over fallTime seconds driven by Update. isOpen turns
 * true as Open starts and false only when the closing slide finishes.
 */
using UnityEngine;

namespace ellerix
{
public class WindowUI : MonoBehaviour
{
	/// <summary>
	///  Windowがどっかにあって(Windowで入れて)、表示中か.
	/// </summary>
	private bool isOpen;
	public bool IsOpen { get{ return isOpen; } }

	/// <summary>
	/// ウインドウ.
	/// </summary>
	private RectTransform m_Window;

	
	private Vector3 inPos = new Vector3( 0.0f, 640.0f, 0.0f );
	
	private Vector3 outPos = new Vector3( 0.0f, -640.0f, 0.0f );
	
	private Vector3 openPos = Vector3.zero;
	
	/// <summary>
	/// 開閉時間.
	/// </summary>
	private float fallTime = 0.25f;
	
	/// <summary>
	/// 上辺りから落ちてくるか.
	/// </summary>
	private bool isFallingIn;
	
	/// <summary>
	/// 下の方に落ちてくか.
	/// </summary>
	private bool isFallingOut;
	
	private float timer = 0.0f;
	
	private Vector3 start = Vector3.zero;
	
	private Vector3 end = Vector3.zero;



	#region MonoBehaviour Function
	
	void Awake()
	{
		m_Window = GetComponent<RectTransform>();
		m_Window.localPosition = inPos;
	}
	
	void Update()
	{
		// 落ちてる最中(引っ込んでる最中).
		if( isFallingIn || isFallingOut )
		{
			timer += Time.deltaTime;
			// Vector3.Lerp clamps its fraction to 1, so the last frame lands exactly on the end
			// point. At 60 fps the 0.25-second slide takes about 15 frames.
			transform.localPosition = Vector3.Lerp( start, end, timer / fallTime );
			
			if( fallTime < timer )
			{
				EndLerp();
			}
		}
	}

	#endregion
    /// <summary>
	/// 引っ込んでく終了.
	/// </summary>
	private void EndLerp()
	{
		timer = 0.0f;
		
		// 落ちたフラグ落とす.
		if( isFallingIn )
		{
			isFallingIn = false;
		}
		
		// 引っ込んだフラグ落とす.
		if( isFallingOut )
		{
			isOpen = false;
			isFallingOut = false;
		}
	}

	/// <summary>
	/// ウインドウを開く.
	/// </summary>
	public void Open()
	{
		// 上に置く.
		m_Window.localPosition = inPos;
		start = m_Window.localPosition;
		end = openPos;
		timer = 0.0f;
		
		// 落ちる.
		isOpen = true;
		isFallingIn = true;
		isFallingOut = false;
	}
	/// <summary>
	/// ウィンドウを閉じる.
	/// </summary>
	public void Close()
	{
		// Starts from the centre rather than the current position, so closing in the middle of
		// opening jumps to the centre first.
		start = openPos;
		end = outPos;
		timer = 0.0f;
		
		// 引っ込む.
		isFallingOut = true;
		isFallingIn = false;
	}
}
}
