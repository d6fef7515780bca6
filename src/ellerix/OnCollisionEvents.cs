/*
 * Collects 2D collision callbacks into enter, stay and exit lists and reports each phase as a
 * flag. Physics callbacks run before Update, and LateUpdate clears all lists, so readers see this
 * frame's contacts during Update. Events from several physics steps in one frame accumulate, and a
 * frame with no step reports nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
public class OnCollisionEvents : OnHitEvents
{
    protected Collision2D _Collision;
    private List<Collision2D> _EnterCollisions = new List<Collision2D>(3);
    private List<Collision2D> _StayCollisions = new List<Collision2D>(3);
    private List<Collision2D> _ExitCollisions = new List<Collision2D>(3);

    public void Clear()
    {
        _EnterCollisions.Clear();
        _StayCollisions.Clear();
        _ExitCollisions.Clear();
    }

    public List<Collision2D> EnterCollisions
    {
        get { return _EnterCollisions; }
    }

    public List<Collision2D> StayCollisions
    {
        get { return _StayCollisions; }
    }

    public List<Collision2D> ExitCollisions
    {
        get { return _ExitCollisions; }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // _Collision keeps the latest callback of any phase, and Clear does not reset it.
        _Collision = col;
        _EnterCollisions.Add(col);
    }

    void OnCollisionStay2D(Collision2D col)
    {
        _Collision = col;
        _StayCollisions.Add(col);
    }

    void OnCollisionExit2D(Collision2D col)
    {
        _Collision = col;
        _ExitCollisions.Add(col);
    }

    public override bool IsEnter
    {
        get { return 0 < _EnterCollisions.Count; }
    }

    public override bool IsStay
    {
        get { return 0 < _StayCollisions.Count; }
    }

    public override bool IsExit
    {
        get { return 0 < _ExitCollisions.Count; }
    }

    void LateUpdate()
    {
        Clear();
    }
}

}
