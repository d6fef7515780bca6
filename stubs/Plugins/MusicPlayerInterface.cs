// Stand-in for the native iOS music player plugin: the device's headphones, OS volume and other
// apps' music, as the host or a test sets them. It starts as a quiet device: headphones in, a
// steady volume, no other music.
public static class MusicPlayerInterface
{
    public static bool HeadPhonePlugged = true;
    public static float OSVolume = 1f;
    public static bool MusicPlaying = false;

    public static bool IsHeadPhonePlugged() { return HeadPhonePlugged; }
    public static float GetOSVolume() { return OSVolume; }
    public static bool IsMusicPlaying() { return MusicPlaying; }
}
