// Stand-in for the Unity engine (not rebuilt): the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour), with messages by name, activation, destruction and instantiation of object hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Every GameObject joins the static GameObject.All list. Its
    /// components live in its Components list, with the Transform always first. Destroy of a
    /// GameObject or Component is handed to EngineLoop with a due time. Instantiate copies a whole
    /// hierarchy and records each original-to-copy pair in a reference map, so component fields
    /// that point inside the hierarchy are redirected to the copies. The EngineLoop.Loading counter
    /// holds back Awake and OnEnable until the outermost copy is finished. Lifecycle and
    /// SendMessage calls find methods by name through cached reflection, and any exception is
    /// logged instead of thrown.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int NextId;
        readonly int Id = ++NextId;
        string ObjectName = "";
        internal bool Destroyed;

        public virtual string name { get { return ObjectName; } set { ObjectName = value; } }
        public int GetInstanceID() { return Id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && Destroyed); }
        public override int GetHashCode() { return Id; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (obj is GameObject || obj is Component) EngineLoop.ScheduleDestroy(obj, Time.time + t);
            else obj.Destroyed = true;
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the target alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (go.Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.Components) if (c is T t && !c.Destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, (position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, (position, rotation)); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineLoop.Loading++;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (var pair in map.ToArray()) if (pair.Key is Component && !(pair.Key is Transform)) Remap(pair.Value, pair.Key.GetType(), map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays && pose == null);
                if (pose != null) { clone.transform.position = pose.Value.Item1; clone.transform.rotation = pose.Value.Item2; }
            }
            finally { EngineLoop.Loading--; }
            if (EngineLoop.Loading == 0) clone.Activate();
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            go.tag = source.tag; go.layer = source.layer; go.ActiveSelfFlag = source.ActiveSelfFlag;
            foreach (var c in source.Components)
            {
                if (c.Destroyed) continue;
                Component copy = c is Transform ? go.transform : (Component)c.MemberwiseClone();
                map[c] = copy;
                if (c is Transform t)
                {
                    go.transform.localPosition = t.localPosition; go.transform.localRotation = t.localRotation; go.transform.localScale = t.localScale;
                    continue;
                }
                copy.Destroyed = false;
                copy.Owner = go;
                if (copy is MonoBehaviour mb) mb.ResetLifecycle();
                go.Components.Add(copy);
            }
            foreach (Transform child in source.transform.Children.ToArray())
            {
                if (child.gameObject.Destroyed) continue;
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Copies serialized containers and points references inside the cloned hierarchy at their clones.
        static void Remap(object target, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, CopyValue(f.GetValue(target), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            var type = value.GetType();
            if (type.IsPrimitive || value is string || type.IsEnum || value is Delegate) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace == null)
            {
                object copy = type.IsValueType ? value : CloneMember(value);
                if (!type.IsValueType) map[value] = copy;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(copy), map));
                return copy;
            }
            return value;
        }

        static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CloneMember(object value) { return MemberwiseCloneMethod.Invoke(value, null); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelfFlag = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new Transform();
            t.Owner = this;
            Components.Add(t);
            All.Add(this);
        }

        public Transform transform { get { return (Transform)Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return ActiveSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return ActiveSelfFlag && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// Compares the strings only, so an undefined tag just gives false here, where Unity
        /// reports an error.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (value == ActiveSelfFlag) return;
            bool was = activeInHierarchy;
            ActiveSelfFlag = value;
            if (EngineLoop.Loading > 0 || Destroyed) return;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }

        // Awake (once) and OnEnable for every behaviour that has just become active in the hierarchy.
        internal void Activate()
        {
            var behaviours = ActiveBehaviours().ToList();
            foreach (var b in behaviours) if (!b.Awoken && !b.Destroyed) { b.Awoken = true; b.Message("Awake"); }
            foreach (var b in behaviours) if (b.enabled && !b.Destroyed && b.gameObject.activeInHierarchy) b.Message("OnEnable");
        }

        internal void Deactivate()
        {
            foreach (var b in BehavioursInTree(this).ToList())
            {
                b.StopAllCoroutines();
                if (b.enabled && b.Awoken) b.Message("OnDisable");
            }
        }

        internal IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            if (!activeInHierarchy) yield break;
            foreach (var c in Components.ToArray()) if (c is MonoBehaviour b) yield return b;
            foreach (var child in transform.Children.ToArray())
                foreach (var b in child.gameObject.ActiveBehavioursFromHere()) yield return b;
        }
        IEnumerable<MonoBehaviour> ActiveBehavioursFromHere() { return ActiveSelfFlag ? ActiveBehaviours() : Enumerable.Empty<MonoBehaviour>(); }

        internal static IEnumerable<MonoBehaviour> BehavioursInTree(GameObject go)
        {
            foreach (var c in go.Components.ToArray()) if (c is MonoBehaviour b) yield return b;
            foreach (var child in go.transform.Children.ToArray())
                if (child.gameObject.ActiveSelfFlag)
                    foreach (var b in BehavioursInTree(child.gameObject)) yield return b;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Owner = this;
            Components.Add(c);
            if (c is MonoBehaviour b && EngineLoop.Loading == 0 && activeInHierarchy)
            {
                b.Awoken = true;
                b.Message("Awake");
                if (b.enabled && !b.Destroyed) b.Message("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in Components) if (c is T t && !c.Destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in Components) if (type.IsInstanceOfType(c) && !c.Destroyed) return c; return null; }
        public T[] GetComponents<T>() { return Components.Where(c => !c.Destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }
        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.Children.ToArray()) CollectInChildren(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour b && !b.Destroyed) received |= b.Message(methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Matches the whole name only, so a name containing '/' is not followed as a path as in
        /// Unity. It returns the first active match in the order objects were created.
        /// </summary>
        public static GameObject Find(string name)
        {
            return All.FirstOrDefault(g => !g.Destroyed && g.activeInHierarchy && g.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject Owner;
        public GameObject gameObject { get { return Owner; } }
        public Transform transform { get { return Owner.transform; } }
        public override string name { get { return Owner.name; } set { Owner.name = value; } }
        public string tag { get { return Owner.tag; } set { Owner.tag = value; } }
        public bool CompareTag(string tag) { return Owner.tag == tag; }
        public T GetComponent<T>() { return Owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return Owner.GetComponent(type); }
        public T[] GetComponents<T>() { return Owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return Owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return Owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return Owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return Owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { Owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { Owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Owner.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { Owner.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        bool Enabled = true;
        public bool enabled
        {
            get { return Enabled; }
            set
            {
                if (Enabled == value) return;
                Enabled = value;
                if (this is MonoBehaviour b && b.Awoken && !Destroyed && gameObject.activeInHierarchy)
                    b.Message(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return Enabled && !Destroyed && Owner != null && Owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, Started;
        internal List<Coroutine> Routines = new List<Coroutine>();

        public MonoBehaviour() { EngineLoop.Register(this); }

        internal void ResetLifecycle()
        {
            Awoken = false; Started = false; Routines = new List<Coroutine>();
            EngineLoop.Register(this);
        }

        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return Methods[(type, name)] = m;
        }

        // Calls a message method by name; exceptions are logged and the loop goes on.
        internal bool Message(string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object result = m.Invoke(this, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Routines.Add(co);
            EngineLoop.Routines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Done = true; }
        public void StopAllCoroutines() { foreach (var co in Routines) co.Done = true; Routines.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only one- and two-type constructors exist here, so m_Type2 stays null unless it is set
        /// directly; Unity also offers a three-type constructor.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
