/*
 * Reads and sets the admin mute of the "BGM" and "SE" sound groups through
 * ellerix.Sound.Controller, and forwards pause events to the iOS or Android component on the same
 * GameObject. Each sound call first checks that ellerix.SoundManager.instance exists; without it
 * the getters report muted and the setters do nothing.
 */
using UnityEngine;
using ellerix;

/*
 * サウンドの環境に関わるインターフェースクラス
 * サウンドの一時停止をしつつ、環境に依存する処理もある
 */
public class SoundEnvInterface : MonoBehaviour
{
	// BGMがミュートなら真を返す
	public bool GetBGMMute()
	{
		if (ellerix.SoundManager.instance)
		{
			return ellerix.Sound.Controller.GetSoundGroup("BGM")._GetAdminMute();    // BGMを取得
		}
		return true;
	}
	
	// SEがミュートなら真を返す
	public bool GetSEMute()
	{
		if (ellerix.SoundManager.instance)
		{
			return ellerix.Sound.Controller.GetSoundGroup("SE")._GetAdminMute();    // SEを取得
		}
        return true;
	}

	// BGMのミュートがオンならオフ、オフならオンにする
	public void SoundBGMMute(bool mute)
	{
		// Sets the BGM mute to the given value rather than flipping it: true mutes, false unmutes.
		if (ellerix.SoundManager.instance)
		{
			ellerix.Sound.Controller.GetSoundGroup("BGM")._SetAdminMute(mute);    // BGMを取得
		}
	}
	
	// SEのミュートがオンならオフ、オフならオンにする
	public void SoundSEMute(bool mute)
	{
		if (ellerix.SoundManager.instance)
		{
			ellerix.Sound.Controller.GetSoundGroup("SE")._SetAdminMute(mute);    // SEを取得
		}
	}
	
	// 全サウンドのミュートがオンならオフ、オフならオンにする
	public void SoundAllMute(bool mute)
	{
		// Applies one value to both groups, BGM first, then SE.
		SoundBGMMute(mute);
		SoundSEMute(mute);
	}

    // 一時停止された
    public void OnApplicationPauseAdd(bool pause)
    {
        // iOS用
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            gameObject.GetComponent<SoundEnvInterfaceIOS>().OnApplicationPauseAdd(pause);
        // Android用
        if (Application.platform == RuntimePlatform.Android)
            gameObject.GetComponent<SoundEnvInterfaceAndroid>().OnApplicationPauseAdd(pause);

    }

}
