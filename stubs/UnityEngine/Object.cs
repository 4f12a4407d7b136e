// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, behaviours and
// transforms, with Unity's messages sent by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the bool conversion treats a destroyed object as gone, because == is not overloaded
    /// here, so a destroyed object still differs from null, while in Unity it compares equal to
    /// null.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Alive { get { return !destroyed; } }

        /// <summary>False for null and for a destroyed object, as in Unity.</summary>
        public static implicit operator bool(Object o) { return o is not null && o.Alive; }

        /// <summary>Copies a game object with its children and components.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = GameObject.Copy(original, null);
            copy.name = original.name + "(Clone)";
            EngineLoop.Activated(copy);
            return copy;
        }

        /// <summary>The object goes at the end of the frame.</summary>
        public static void Destroy(Object obj) { EngineLoop.destroyQueue.Add(obj); }

        /// <summary>This build has one scene, which is never unloaded.</summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }

        /// <summary>A RectTransform among the component types replaces the Transform, as in Unity.</summary>
        public GameObject(string name = "GameObject", params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineLoop.objects.Add(this);
            foreach (Type type in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            // Deactivating sends no OnDisable in this stub and only stops the coroutines below,
            // while Unity sends OnDisable to each enabled behaviour that goes inactive.
            if (!was && activeInHierarchy)
                EngineLoop.Activated(this);
            else if (was && !activeInHierarchy)
                EngineLoop.Deactivated(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy)
                EngineLoop.Awaken(component);
            return component;
        }

        /// <summary>The active game object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            // Matches the whole name only, while Unity's Find also takes a path of names split by
            // slashes.
            return EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                EngineLoop.behaviours.Add(behaviour);
        }

        internal static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            copy.components.Clear();
            foreach (Component component in source.components)
            {
                Component clone = component.Clone();
                copy.Attach(clone);
                if (clone is Transform t)
                    copy.transform = t;
            }
            copy.transform.SetParent(parent);
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        internal override bool Alive { get { return !destroyed && gameObject; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

        /// <summary>
        /// MemberwiseClone shares every reference field, so a field that points into the copied
        /// hierarchy still points at the original, while Unity's Instantiate points such fields at
        /// the matching parts of the copy.
        /// </summary>
        internal virtual Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield now, and on from there each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { coroutine.done = true; }

        internal override Component Clone()
        {
            MonoBehaviour clone = (MonoBehaviour)base.Clone();
            clone.awoken = clone.started = false;
            clone.coroutines = new List<Coroutine>();
            return clone;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator routine;
        float resumeTime;
        int lastFrame = -1;
        internal bool done;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        /// <summary>Moves the routine on once a frame, when what it waits for is over.</summary>
        internal void Step()
        {
            if (done || lastFrame == EngineLoop.frameCount || Time.time < resumeTime)
                return;
            lastFrame = EngineLoop.frameCount;
            // Only WaitForSeconds delays the next step; any other yielded value, a Coroutine
            // included, resumes on the next frame, while Unity waits for a yielded coroutine to
            // finish.
            if (!routine.MoveNext())
                done = true;
            else if (routine.Current is WaitForSeconds wait)
                resumeTime = Time.time + wait.seconds;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Keeps the local values, as SetParent(parent, false) does in Unity.</summary>
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        /// <summary>
        /// Keeps the local values, while Unity's SetParent with one argument keeps the world
        /// position.
        /// </summary>
        public void SetParent(Transform value)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null)
                value.children.Add(this);
        }

        public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal override Component Clone()
        {
            Transform clone = (Transform)base.Clone();
            clone.parentTransform = null;
            clone.children = new List<Transform>();
            return clone;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>Where the element lies on the screen, in pixels from the bottom left: the UI's hit test reads it.</summary>
        public Rect screenRect;
    }
}
