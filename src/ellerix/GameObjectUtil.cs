/*
 * Static helpers for GameObjects: spawning from an object or a Resources path with optional
 * parenting, destroying with a null guard, setting Animator speed scaled by TimeManager.TimeScale,
 * and setting one local position axis.
 */
using UnityEngine;

namespace ellerix
{
public static class GameObjectUtil
{
    private static Vector3 tmpPosition = Vector3.zero;

    public static GameObject CreateGameObject(Object obj, Vector3 position, GameObject parent = null, bool worldPositionStays = true)
    {
        // Spawned with identity rotation. The as cast yields null if the instantiated object is
        // not a GameObject.
        GameObject go = Object.Instantiate(obj, position, Quaternion.identity) as GameObject;

        if (parent != null)
        {
            // With worldPositionStays true the object keeps its world position. With false its
            // current local values are kept, so position is then read relative to the parent.
            go.transform.SetParent(parent.transform, worldPositionStays);
        }

        return go;
    }

    public static GameObject CreateGameObject(string resourcesPath, Vector3 position, GameObject parent = null, bool worldPositionStays = true)
    {
        return CreateGameObject(Resources.Load(resourcesPath), position, parent, worldPositionStays);
    }

    public static GameObject CreateEmptyObject(string name, Vector3 position, GameObject parent = null, bool worldPositionStays = true)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;

        if (parent != null)
        {
            go.transform.SetParent(parent.transform, worldPositionStays);
        }

        return go;
    }

    public static void SafeDestroy(GameObject go)
    {
        // Unity's overloaded null check also treats already destroyed objects as null.
        if(go != null)
            Object.Destroy(go);
    }

    public static void SetAnimatorSpeed(Animator anim, float speed, bool applyTimeScale = true)
    {
        if (anim == null)
            return;

        // Example: speed 2 with TimeScale 0.5 sets the Animator to 1.
        if(applyTimeScale)
            speed *= SingletonMonoBehaviour<TimeManager>.Instance.TimeScale;

        anim.speed = speed;
    }

    public static void SetAnimatorSpeed(GameObject go, float speed, bool applyTimeScale = true)
    {
        if (go == null)
            return;

        SetAnimatorSpeed(go.GetComponent<Animator>(), speed, applyTimeScale);
    }

    public static void LerpAnimatorSpeed(Animator anim, float fromSpeed, float toSpeed, float rate, bool applyTimeScale = true)
    {
        if (anim == null)
            return;

        SetAnimatorSpeed(anim, Mathf.Lerp(fromSpeed, toSpeed, rate), applyTimeScale);
    }

    public static void SetLocalPositionX(GameObject go, float x)
    {
        // localPosition returns a copy, so the axis is changed on a copy and the whole vector is
        // assigned back. tmpPosition is one static scratch value shared by all three setters.
        tmpPosition = go.transform.localPosition;
        tmpPosition.x = x;
        go.transform.localPosition = tmpPosition;
    }

    public static void SetLocalPositionY(GameObject go, float y)
    {
        tmpPosition = go.transform.localPosition;
        tmpPosition.y = y;
        go.transform.localPosition = tmpPosition;
    }

    public static void SetLocalPositionZ(GameObject go, float z)
    {
        tmpPosition = go.transform.localPosition;
        tmpPosition.z = z;
        go.transform.localPosition = tmpPosition;
    }
}

}
