// Stand-in for the native Android plugin (audio focus, headphone and volume callbacks): it keeps
// whether the app holds audio focus and how often a message was started, where the host and the
// tests can read them. Its Java side would call SoundEnvInterfaceAndroid's OnHeadPhonePluggedOut/In
// and OnVolumeButtonPressed; here the host or a test calls them.
using UnityEngine;

public class AndroidInterface : MonoBehaviour
{
    public static bool HasAudioFocus;
    public static bool JavaInstanceDeleted;
    public int WaitCount;

    public static void SetAudioForcus() { HasAudioFocus = true; }
    public static void RestoreAudioForcus() { HasAudioFocus = false; }
    public static void DeleteJavaInstatns() { JavaInstanceDeleted = true; }

    public void StartWait() { WaitCount++; }
}
