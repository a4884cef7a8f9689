// A plain stand-in for the Unity engine, so that the game's scripts build and run here:
// 2D boxes that meet, with no gravity and no pushing apart.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal bool live => enabled && gameObject.activeSelf;

        /// <summary>Whether the two boxes overlap now; a box of no width touches nothing.</summary>
        public bool IsTouching(Collider2D other)
        {
            if (!(this is BoxCollider2D a) || !(other is BoxCollider2D b))
            {
                return false;
            }
            float width = a.size.x * a.transform.localScale.x + b.size.x * b.transform.localScale.x;
            float height = a.size.y * a.transform.localScale.y + b.size.y * b.transform.localScale.y;
            Vector3 apart = a.transform.position - b.transform.position;
            return a.size.x * a.transform.localScale.x > 0 && b.size.x * b.transform.localScale.x > 0 &&
                   Math.Abs(apart.x) < width / 2 && Math.Abs(apart.y) < height / 2;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
    }

    public class Collision2D
    {
        internal Collision2D(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
    }
}
