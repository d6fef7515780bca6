/*
 * Trigger version of OnCollisionEvents. Each trigger callback appends the other Collider2D to the
 * list for its phase, the Is properties report non-empty lists, and LateUpdate empties all three
 * after Update has read them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
public class OnTriggerEvents : OnHitEvents
{
    private List<Collider2D> _EnterColliders = new List<Collider2D>(3);
    private List<Collider2D> _StayColliders = new List<Collider2D>(3);
    private List<Collider2D> _ExitColliders = new List<Collider2D>(3);

    public void Clear()
    {
        _EnterColliders.Clear();
        _StayColliders.Clear();
        _ExitColliders.Clear();
    }

    public List<Collider2D> EnterColliders
    {
        get { return _EnterColliders; }
    }

    public List<Collider2D> StayColliders
    {
        get { return _StayColliders; }
    }

    public List<Collider2D> ExitColliders
    {
        get { return _ExitColliders; }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        _EnterColliders.Add(col);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // The same collider can appear more than once when several physics steps run before
        // LateUpdate.
        _StayColliders.Add(col);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        _ExitColliders.Add(col);
    }

    public override bool IsEnter
    {
        get { return 0 < _EnterColliders.Count; }
    }

    public override bool IsStay
    {
        get { return 0 < _StayColliders.Count; }
    }

    public override bool IsExit
    {
        get { return 0 < _ExitColliders.Count; }
    }

    void LateUpdate()
    {
        Clear();
    }
}

}
