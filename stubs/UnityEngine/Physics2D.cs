// Stand-in for Unity's 2D physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 center;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 center;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public void Sleep() { }
        public void WakeUp() { }
        public void MovePosition(Vector2 position) { }
        public void MoveRotation(float angle) { }
    }

    public class Collision2D
    {
        public Transform transform;
        public ContactPoint2D[] contacts;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Transform transform;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
        public static Collider2D OverlapPoint(Vector2 point) { return null; }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return new Collider2D[0]; }
        internal static void Simulate() { }
    }
}
