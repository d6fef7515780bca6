/*
 * Toggles BGM or SE between full volume and mute. Start reads the saved volume for the configured
 * type from GameData. Refresh derives the mute flag and icon from the volume and saves the volume
 * back, so it also writes on startup.
 */
using UnityEngine;
using UnityEngine.UI;
using ellerix;

namespace ellerix
{
public class SoundButton : MonoBehaviour
{
	[SerializeField]
	private ButtonType type;

	private enum ButtonType
	{
		BGM,
		SE,
	}

	[SerializeField, Header("ON/OFFボタンのSprite")]
	private Sprite[] iconSprites;

	[SerializeField]
	private SE m_SE;

	private GameData gameData;

	/// <summary>
	/// BGM、SEの音量.
	/// </summary>
	private float volume;

	/// <summary>
	/// ミュートか.
	/// </summary>
	private bool mute;

	/// <summary>
	/// ButtonをくっつけるImage.
	/// </summary>
	private Image icon;


	#region MonoBehaviour Function

	void Awake()
	{
		icon = GetComponentInChildren<Image>();
	}

	void Start()
	{
		gameData = Game.Instance.MyGameData;

		// ボタンで読み込むデータを変える.
		if( type == ButtonType.BGM )
		{
			volume = gameData.MyBGM;
		}
		else
		{
			volume = gameData.MySE;
		}

		// 見た目更新.
		Refresh();
	}
	
	#endregion

	/// <summary>
	/// ボタンを押したら呼ばれる.
	/// </summary>
	public void ToggleButton()
	{
		if( mute )
		{
			// Unmuting always restores 1.0, not the earlier level.
			volume = 1.0f;
		}
		else
		{
			volume = 0.0f;
		}

		// 見た目更新.
		Refresh();

		// SE再生.
		Sound.Play( m_SE, 0 );
	}
	
	/// <summary>
	/// ミュート更新.
	/// </summary>
	private void Refresh()
	{
		// Any volume above 0 counts as on. iconSprites needs the on sprite at index 0 and the
		// muted sprite at index 1.
		if( 0.0f < volume )
		{
			mute = false;
			icon.sprite = iconSprites[0];
		}
		else
		{
			mute = true;
			icon.sprite = iconSprites[1];
		}

		if( type == ButtonType.BGM )
		{
			gameData.SaveBGM( volume );
		}
		else
		{
			gameData.SaveSE( volume );
		}
	}
}
}
