// Stand-in for the Unity engine's object model (UnityEngine): Object with its fake null,
// GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject, Instantiate as a deep
// copy of the serialized state, and engine messages found by name. Not a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    /// <summary>Base of every engine object; a destroyed one compares equal to null.</summary>
    public class Object
    {
        static int nextId = 1;
        /// <summary>
        /// Ids here count up from 1 for every object, whereas Unity gives objects made at run time
        /// negative ids.
        /// </summary>
        readonly int instanceId = nextId++;
        string ownName = "";
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return ownName; } set { ownName = value; } }
        public int GetInstanceID() { return instanceId; }
        /// <summary>
        /// This stub writes only the short type name, whereas Unity writes the type's full name, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, position, rotation); }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) Engine.pendingDestroy.Add(obj);
            else Engine.timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so this stub destroys any object, whereas Unity
        /// refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            // Unity acts only on a root object, or a component on one, and logs a warning
            // otherwise; this stub marks the root of whatever object it is given.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.sceneName = "DontDestroyOnLoad";
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t && !(c is Behaviour b && !b.enabled)) found.Add(t);
            }
            return found.ToArray();
        }
    }

    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return owner.tag == t; }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }

        /// <summary>Called by the loop once the object is live (Behaviours use it for Awake).</summary>
        internal virtual void OnAttached() { }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started, enabledCalled;
        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (owner != null && owner.activeInHierarchy && awoken) Engine.SetEnabledState(this, value);
            }
        }
        internal void SetEnabledSilently(bool value) { isEnabled = value; }
    }

    /// <summary>A script: engine messages are found by name, coroutines and invokes run in the loop.</summary>
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return m == null ? null : Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null }), methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.time + time, rate = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.time + time, rate = repeatRate }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == this && i.method == methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>A data object that lives outside any GameObject.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T t = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Call(t, "Awake");
            Engine.Call(t, "OnEnable");
            return t;
        }
    }

    /// <summary>An object of the scene: a name, a layer, a transform and components.</summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal string sceneName;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = new Transform();
            t.owner = this;
            this.components.Add(t);
            sceneName = SceneManagement.SceneManager.activeSceneName;
            Engine.objects.Add(this);
            foreach (Type c in components) AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return !destroyed && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.sceneName); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Cloner.FillSerialized(c, 0);
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Parents are searched here whether they are active or not, whereas Unity's
            // GetComponentInParent skips inactive objects by default.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.CallWith(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }
        public void BroadcastMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transform.Cast<Transform>().ToArray()) child.gameObject.BroadcastMessage(methodName, value);
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                if (parts.Length == 1) return go;
                Transform root = go.transform.root.Find(string.Join("/", parts.Skip(1)));
                if (go.transform.root.name == parts[0] && root == go.transform) return go;
            }
            return null;
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Unity shares a built-in mesh with real geometry, gives a Cylinder a CapsuleCollider,
            // and gives a Plane or Quad a MeshCollider. Here each primitive gets a new Mesh that
            // only carries its name, and Cylinder, Plane and Quad all get a BoxCollider.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }
    }

    /// <summary>Copies an object as Instantiate does: the whole hierarchy, serialized fields only,
    /// references into the copied hierarchy pointed at the copies.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                // Copies of other assets keep the original name here, whereas Unity adds the
                // "(Clone)" suffix to every instantiated copy.
                copy.name = original.name;
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            Transform ct = clone.transform;
            if (parent != null) ct.SetParent(parent, false);
            if (position.HasValue) { ct.position = position.Value; ct.rotation = rotation.Value; }
            else if (parent != null) { ct.localPosition = source.transform.localPosition; ct.localRotation = source.transform.localRotation; }
            else { ct.localPosition = source.transform.position; ct.localRotation = source.transform.rotation; }
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            clone.sceneName = SceneManagement.SceneManager.activeSceneName;
            if (clone.activeInHierarchy) Engine.HierarchyActiveChanged(clone, true);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.selfActive = source.selfActive;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st)
            {
                GameObject cg = CopyHierarchy(child.gameObject, map);
                cg.transform.SetParent(ct, false);
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubAssembly = typeof(Cloner).Assembly;

        /// <summary>The fields an Instantiate copies: public or [SerializeField] ones for game types,
        /// every field for the stand-in's own types.</summary>
        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || f.Name == "owner") continue;
                        if (t == typeof(Behaviour) || t == typeof(Component)) continue;
                        if (t.Assembly == stubAssembly || f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) list.Add(f);
                    }
                fields = list.ToArray();
                fieldCache[type] = fields;
                return fields;
            }
        }

        /// <summary>As the engine's serializer does for a new component: serialized fields that hold
        /// a list, an array, a curve, a string or a [Serializable] class are never null.</summary>
        internal static void FillSerialized(object target, int depth)
        {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t.Assembly != stubAssembly && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft == typeof(AnimationCurve)) value = new AnimationCurve();
                    else if (!ft.IsValueType && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null && ft.Assembly != typeof(object).Assembly)
                    {
                        value = Activator.CreateInstance(ft);
                        FillSerialized(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                object value = f.GetValue(source);
                if (CopyValue(value, f.FieldType, map, depth, out object copied)) f.SetValue(target, copied);
            }
        }

        static bool CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = value;
            if (value == null) return true;
            Type type = value.GetType();
            if (value is Object o) { if (map.TryGetValue(o, out Object m)) copied = m; return true; }
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return true;
            if (depth > 10) return false;
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    if (CopyValue(src.GetValue(i), type.GetElementType(), map, depth + 1, out object e)) dst.SetValue(e, i);
                copied = dst;
                return true;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    dst.Add(CopyValue(item, null, map, depth + 1, out object e) ? e : null);
                copied = dst;
                return true;
            }
            // Unity does not serialize dictionaries, so its copy holds whatever the constructor
            // made; here the entries are copied shallowly, with keys and values shared with the
            // original.
            if (value is IDictionary dict && type.IsGenericType)
            {
                IDictionary dst = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dict) dst[entry.Key] = entry.Value;
                copied = dst;
                return true;
            }
            if (type.IsValueType && type.Assembly == stubAssembly) return true;
            if (type.GetCustomAttribute<SerializableAttribute>() != null || type.Assembly == stubAssembly)
            {
                object dst = type.IsValueType ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null) dst = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && type.Assembly != stubAssembly) continue;
                    if (CopyValue(f.GetValue(value), f.FieldType, map, depth + 1, out object e)) f.SetValue(dst, e);
                }
                copied = dst;
                return true;
            }
            return type.IsValueType;
        }
    }
}
