// Stand-in for the native three-button dialog plugin (the review popup): it keeps the texts it is
// asked to show and answers what the host or a test sets, once; until then it answers NONE.
using System;

public static class PopupUtility
{
    public enum RESULT
    {
        NONE,
        YES,
        NO_LATE,
        NO_FORVER,
    }

    public static string[] LastTexts;
    public static event Action<string[]> Opened;
    static RESULT answer = RESULT.NONE;

    public static void OpenPopupWindow(string title, string mes, string yes, string late, string noForever)
    {
        LastTexts = new string[] { title, mes, yes, late, noForever };
        answer = RESULT.NONE;
        if (Opened != null) Opened(LastTexts);
    }

    /// <summary>The user's answer, as the host or a test gives it.</summary>
    public static void Answer(RESULT result)
    {
        answer = result;
    }

    public static RESULT getResult()
    {
        RESULT result = answer;
        answer = RESULT.NONE;
        return result;
    }
}
