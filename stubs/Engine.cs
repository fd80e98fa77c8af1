// Stand-in of the Unity engine: 2D physics, animation, sound, canvas, UI image, resources and
// events. It keeps their state and moves, animates, plays and draws nothing: the host reports
// each contact with Physics2D.Contact and adds the assets with Resources.Add.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
        }

        // stand-in only: collider a touched collider b at point
        public static void Contact(Collider2D a, Collider2D b, Vector2 point)
        {
            if (ignored.Contains((a, b)))
                return;
            bool trigger = a.isTrigger || b.isTrigger;
            object ofA = trigger ? b : collision(a, b, point), ofB = trigger ? a : collision(b, a, point);
            a.gameObject.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", ofA);
            b.gameObject.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", ofB);
        }

        static Collision2D collision(Collider2D self, Collider2D other, Vector2 point)
        {
            var normal = ((Vector2)(self.transform.position - other.transform.position)).normalized;
            var velocity = (other.attachedRigidbody?.velocity ?? Vector2.zero) - (self.attachedRigidbody?.velocity ?? Vector2.zero);
            var contact = new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self };
            return new Collision2D { collider = other, contacts = new[] { contact }, relativeVelocity = velocity };
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
        public Collider2D collider, otherCollider;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Only a Rigidbody2D on the collider's own object counts in this stub, while Unity also
        /// finds one on a parent object.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, mass = 1, gravityScale = 1;
        public bool isKinematic;
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass;
    }

    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor, connectedAnchor;
    }

    public static class LayerMask
    {
        static Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            // An unknown layer name gets the next free number from 8 up in this stub, while Unity
            // returns -1 for it.
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = 8 + layers.Count;
            return layer;
        }
    }

    public class AnimationState
    {
        public int layer;
        public float speed = 1, weight = 1, normalizedTime, length;
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// A missing state is created on demand in this stub, while Unity's indexer gives null for
        /// a clip the component does not hold.
        /// </summary>
        public AnimationState this[string name] =>
            states.TryGetValue(name, out var state) ? state : states[name] = new AnimationState();

        public void Play(string animation)
        {
            var played = this[animation];
            foreach (var state in states.Values.Where(s => s.layer == played.layer))
                state.playing = false;
            played.playing = true;
        }

        /// <summary>
        /// PlayQueued marks the clip playing at once in this stub, while Unity starts it only after
        /// the other clips finish.
        /// </summary>
        public void PlayQueued(string animation) => this[animation].playing = true;
        public void Stop(string animation) => this[animation].playing = false;
        public bool IsPlaying(string animation) => this[animation].playing;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1, time;
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true from here on because nothing ends playback in this stub, while
        /// Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Canvas : Behaviour
    {
    }

    public class SerializeField : Attribute
    {
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            assets.TryGetValue(path, out var asset);
            return asset is GameObject g ? g.transform.GetComponent(systemTypeInstance) : asset;
        }

        // stand-in only: the host adds an asset; a GameObject leaves the scene for it
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            foreach (var t in (asset as GameObject)?.tree(true).OfType<Transform>() ?? new Transform[0])
                PlayerLoop.scene.Remove(t.gameObject);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public bool raycastTarget = true;
    }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }

    public abstract class UnityEventBase<T> : UnityEventBase
    {
        protected List<T> calls = new List<T>();
        public void AddListener(T call) => calls.Add(call);
    }

    public class UnityEvent : UnityEventBase<Action>
    {
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0, T1> : UnityEventBase<Action<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) => calls.ToList().ForEach(call => call(arg0, arg1));
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase<Action<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => calls.ToList().ForEach(call => call(arg0, arg1, arg2));
    }
}
