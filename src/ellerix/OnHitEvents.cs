/*
 * Base for hit trackers: every phase flag is false unless overridden, and IsDuringEvent is true
 * when any phase flag is.
 */
using UnityEngine;

namespace ellerix
{
public class OnHitEvents : MonoBehaviour
{
    public virtual bool IsDuringEvent
    {
        get { return IsEnter | IsStay | IsExit; }
    }

    public virtual bool IsEnter
    {
        get { return false; }
    }

    public virtual bool IsStay
    {
        get { return false; }
    }

    public virtual bool IsExit
    {
        get { return false; }
    }
}

}
