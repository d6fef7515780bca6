/*
 * Watches the iOS audio route and other apps' music each frame, and mutes or unmutes the game's
 * sound through the SoundEnvInterface on the same GameObject. Device values are cached from the
 * previous frame so that Update reacts only to changes: another app starting or stopping music,
 * headphones plugged in or out, or a jump in system volume. Unplugging headphones mutes everything
 * and leaves a flag that a later volume change consumes to unmute. Pause and resume arrive through
 * OnApplicationPauseAdd, and after a resume, polling stops for a short frame count before BGM is
 * restored.
 */
using UnityEngine;

/// <summary>
/// サウンド環境クラス（iOSプラットフォーム）
/// </summary>
public class SoundEnvInterfaceIOS : MonoBehaviour
{
	/// <summary>マスターボリュームの(非)有効となる閾値</summary>
	private const float volumeDelta = 0.01f;
	/// <summary>ホームボタン挿れによるポーズ画面遷移が発生する二回目のポーズ時の待機時間（フレーム）</summary>
	private const float pauseWaitFrame = 15.0f;

    private int		timerFrame					= 0;
	/// <summary>
	/// Seeded from the device when the component is created, so the first Update sees no change.
	/// </summary>
	private bool	isHeadPhoneInOld			= MusicPlayerInterface.IsHeadPhonePlugged();
	private bool	isHeadPhonePluggedOut		= false;
	private bool	isHeadPhonePluggedIn		= false;
	private float	osVolumeOld					= MusicPlayerInterface.GetOSVolume();
	private bool	isOSVolumeChanged			= false;
	private bool	isMusicPlayingOld			= MusicPlayerInterface.IsMusicPlaying();
	private bool	isHomePauseReturn			= false;
	private bool	isHomePauseMute				= false;

	/// <summary>他のアプリの音楽が再生中かを返す</summary>
	public bool IsOtherAppMusicOn()
	{
		return MusicPlayerInterface.IsMusicPlaying();
	}
	/// <summary>ヘッドフォンがささってたらtrue</summary>
	public bool IsHeadPhoneIn()
	{
		return MusicPlayerInterface.IsHeadPhonePlugged();
	}
	/// <summary>ヘッドフォンを抜いたかを返す(何回呼ばれても一回しかtrueは返さない)</summary>
	private bool IsHeadPhonePluggedOut()
	{
		bool ret = isHeadPhonePluggedOut;
		if(true == ret) isHeadPhonePluggedOut = false;
		return ret;
	}
	/// <summary>ヘッドフォンをさしたかを返す。ヘッドフォン挿れを一度でも感知していたらtrue</summary>
	private bool IsHeadPhonePluggedIn()
	{
		bool ret = isHeadPhonePluggedIn;
		isHeadPhonePluggedIn = false;
		return ret;
	}
	/// <summary>最後に呼び出してからマスターボリュームが変更された事があるかを返す(何回呼ばれても一回しかtrueは返さない)</summary>
	public bool IsOSVolumeChanged()
	{
		bool ret = isOSVolumeChanged;
		isOSVolumeChanged = false;
		return ret;
	}

	void Awake()
	{
		// The count includes this instance, so when a copy already exists this one destroys its
		// own GameObject and only the first persists across scene loads.
		SoundEnvInterfaceIOS[] instances = GameObject.FindObjectsOfType(typeof(SoundEnvInterfaceIOS)) as SoundEnvInterfaceIOS[];
		if (instances.Length >= 2)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
	void Start()
	{
		if(true == IsOtherAppMusicOn()) gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
	}
	void Update()
	{
		if (RuntimePlatform.IPhonePlayer != Application.platform) return;

		if (true == isHomePauseReturn)
		{
			this.WaitPauseTime();
			return;
		}

		bool bNowHeadPhoneIn		= MusicPlayerInterface.IsHeadPhonePlugged();
		float fNowOSVolume			= MusicPlayerInterface.GetOSVolume();
		bool bNowMusicPlayingIn		= MusicPlayerInterface.IsMusicPlaying();

		if(true == bNowMusicPlayingIn && false == isMusicPlayingOld)
		{
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
			gameObject.GetComponent<SoundEnvInterface>().SoundSEMute(false);
			Debug.Log("Mute!!App");
		}
		// While an unplug is still pending, the BGM stays muted even if the other app's music
		// stops.
		if( false == bNowMusicPlayingIn && true == isMusicPlayingOld && false == isHeadPhonePluggedOut)
		{
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(false);
			Debug.Log("MuteOff!!App");
		}

		if(true == bNowHeadPhoneIn && false == isHeadPhoneInOld && false == bNowMusicPlayingIn)
		{
			isHeadPhonePluggedIn = true;
			Debug.Log("HeadPhonePluggedIn!!");
			gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
			isHeadPhoneInOld		= bNowHeadPhoneIn;
			osVolumeOld				= fNowOSVolume;
			isMusicPlayingOld		= bNowMusicPlayingIn;
		}
		else if( false == bNowHeadPhoneIn && true == isHeadPhoneInOld)
		{
			isHeadPhonePluggedOut = true;
			Debug.Log("HeadPhonePluggedOut!!");
			gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(true);					//音楽再生アプリが再生/停止している事を知る術が無い為、BGMは停止させておく
			isHeadPhoneInOld		= bNowHeadPhoneIn;
			osVolumeOld				= fNowOSVolume;
			isMusicPlayingOld		= bNowMusicPlayingIn;
		}
		else if(volumeDelta < Mathf.Abs(fNowOSVolume - osVolumeOld))
		{
			// Reached when the volume moved by more than 0.01 since the previous frame; for
			// example 0.50 to 0.52 counts, while 0.50 to 0.505 does not, and the cached value
			// still follows it.
			isOSVolumeChanged = true;
			Debug.Log("VolumeChanged!!");

			// The call clears the unplug flag before the music check runs, so the flag is consumed
			// even when other music is playing.
			if(true == this.IsHeadPhonePluggedOut() && false == bNowMusicPlayingIn)
			{
	            Debug.Log("Mute Off!!");
				gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);		//ヘッドフォン抜き挿して、ボリューム調整していたらアプリ側のミュート状態を解除する
			}
			isHeadPhoneInOld		= bNowHeadPhoneIn;
			osVolumeOld				= fNowOSVolume;
			isMusicPlayingOld		= bNowMusicPlayingIn;
		}
		else
		{
			isHeadPhoneInOld		= bNowHeadPhoneIn;
			osVolumeOld				= fNowOSVolume;
			isMusicPlayingOld		= bNowMusicPlayingIn;
		}
	}

    /// <summary>
    /// 2回目以降のpauseRsumeの遅延処理
    /// </summary>
    private void WaitPauseTime()
	{
        timerFrame++;
        // timerFrame counts Updates, so the wait ends on the 16th Update after resume.
        if ( pauseWaitFrame < timerFrame)
        {
			isHomePauseReturn = false;
            timerFrame = 0;
			// BGM is restored only if no other app's music is playing and it was not already muted
			// before the pause.
			if(false == this.IsOtherAppMusicOn() && false == this.isHomePauseMute) gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(false);
        }
    }
	/// <summary>
	/// ゲーム開始時のPause/Resume処理(OnApplicationPauseの中から呼び出すこと)
	/// </summary>
	/// <param name="pause">Pause=true,Resume=false</param>
	public void OnApplicationPauseAdd(bool pause)
	{
		if (RuntimePlatform.IPhonePlayer != Application.platform) return;

		// Further pause and resume events that arrive during the post-resume wait are ignored.
		if (true == isHomePauseReturn)	//二回目以降のポーズ処理であれば、ここで抜ける
		{
			return;
		}

		if(true == pause)
		{
			isHomePauseMute = gameObject.GetComponent<SoundEnvInterface>().GetBGMMute();
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
		}
		else
		{
			isHomePauseReturn = true;
		}
	}
}
