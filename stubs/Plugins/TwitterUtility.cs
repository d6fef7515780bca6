// Stand-in for the native Twitter share plugin: it keeps the message it is asked to share, where
// the host and the tests can read it, and tells the host; nothing is posted.
using System;

public static class TwitterUtility
{
    public static string LastMessage;
    public static event Action<string> Tweeted;

    public static void tweet(string message)
    {
        LastMessage = message;
        if (Tweeted != null) Tweeted(message);
    }
}
