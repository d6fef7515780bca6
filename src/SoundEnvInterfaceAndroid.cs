/*
 * Links Android lifecycle and device events to sound. Audio focus is taken at start and on resume
 * and released on pause. Unplugging headphones mutes both sound groups, while plugging them in or
 * pressing a volume button unmutes them. Mute changes go through SoundEnvInterface on the same
 * GameObject, and resume and headphone events also call AndroidInterface.StartWait.
 */
using UnityEngine;
using ellerix;

/*
 * Androidサウンド処理イベントクラス
 * Unity側からサウンドの環境差を吸収するためのイベントクラス。
 * 一時停止、フォーカス、ヘッドフォンのアンプラグなどに対応する。
 */
public class SoundEnvInterfaceAndroid : MonoBehaviour
{
	// 最初に初期化
	void Start ()
	{
        // 起動処理
        AndroidInterface.SetAudioForcus();
	}
	
    // 一時停止された
    public void OnApplicationPauseAdd(bool pause)
    {
		// Android用以外なら飛ばす
		if (Application.platform != RuntimePlatform.Android)
			return;
		
		
        // True means the app is pausing, false means it is resuming.
        if (pause == true)
        {
            // 一時停止
            AndroidInterface.RestoreAudioForcus();
        }
        else
        {
            // 再開
            AndroidInterface.SetAudioForcus();

            // メッセージの開始
            gameObject.GetComponent<AndroidInterface>().StartWait();
        }
    }

    // ヘッドフォンがアンプラグされた
    public void OnHeadPhonePluggedOut()
    {
        gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(true);
        GetComponent<AndroidInterface>().StartWait(); // メッセージの表示
    }

    // ヘッドフォンがプラグされた
    public void OnHeadPhonePluggedIn()
    {
        gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
        GetComponent<AndroidInterface>().StartWait(); // メッセージの表示
    }

    // 音量調節ボタンが押された
    public void OnVolumeButtonPressed()
    {
        // Any volume button press unmutes both groups, including after a headphone unplug muted
        // them.
        gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
    }

    // このクラスなのにJAVAのインスタンスを削除している危うさのための実装
    void OnDestroy()
    {
        // JAVAのインスタンスを削除する
        AndroidInterface.DeleteJavaInstatns();
    }
}
