// Stand-in for Unity's UnityEngine.Object: identity, destroyed-counts-as-null, Destroy, Instantiate (tree copy) and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private static int nextId;
        private int id = ++nextId;
        private string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.go?.name : objectName;
            set
            {
                if (this is Component c) c.go.name = value;
                else objectName = value;
            }
        }

        public int GetInstanceID() => id;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !(exists is null) && !exists.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go is null) return;
            if (go.tr.parentT != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.FindAll<T>(false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.FindAll<T>(includeInactive).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => Engine.FindAll<T>(false).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => Engine.FindAll<T>(false).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            List<T> found = Engine.FindAll<T>(findObjectsInactive == FindObjectsInactive.Include);
            return sortMode == FindObjectsSortMode.InstanceID ? found.OrderBy(o => o.id).ToArray() : found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

        private static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                Object copy = NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneNode(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            Transform t = root.tr, o = source.tr;
            if (pose.HasValue)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = pose.Value.pos;
                t.rotation = pose.Value.rot;
            }
            else if (parent == null || worldStays)
            {
                t.position = o.position;
                t.rotation = o.rotation;
                if (parent != null) t.SetParent(parent, true);
            }
            else
            {
                t.SetParent(parent, false);
            }
            root.SetActive(source.active);
            return map[original];
        }

        private static GameObject CloneNode(GameObject o, Dictionary<Object, Object> map)
        {
            var g = new GameObject(o.name) { active = false, layer = o.layer, tag = o.tag };
            if (o.tr is RectTransform) g.AddComponent(typeof(RectTransform));
            g.tr.CopyLocal(o.tr);
            map[o] = g;
            map[o.tr] = g.tr;
            foreach (Component c in o.components)
            {
                if (c is Transform) continue;
                var copy = (Component)NewInstance(c.GetType());
                g.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (Transform child in o.tr.children.ToArray())
            {
                GameObject cg = CloneNode(child.go, map);
                cg.tr.SetParent(g.tr, false);
                cg.active = child.go.active;
            }
            return g;
        }

        internal static Object NewInstance(Type type)
        {
            try
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                var o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                o.id = ++nextId;
                return o;
            }
        }

        // Serialized data is copied the way Unity's serializer would: public or [SerializeField] fields (not
        // [NonSerialized]/readonly) of the game's types; every field of the stand-ins' own types. Delegates are never copied.
        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> plans = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] Plan(Type type)
        {
            if (plans.TryGetValue(type, out FieldInfo[] plan)) return plan;
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (stub || ((f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly))
                    {
                        fields.Add(f);
                    }
                }
            }
            return plans[type] = fields.ToArray();
        }

        private static bool IsCore(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Plan(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate || depth > 10) return Skip;
            // Jagged arrays and lists of lists are copied element by element here, but Unity's
            // serializer does not handle such nested containers and leaves those fields at their
            // initial values.
            if (v is Array array)
            {
                if (array.Rank != 1) return Skip;
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = CopyValue(array.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, depth + 1);
                    if (e != Skip) copy.Add(e);
                }
                return copy;
            }
            // Dictionaries are copied here, but Unity's serializer skips them, so in Unity the
            // clone keeps whatever its constructor or field initializer set.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in (IDictionary)v)
                {
                    object key = CopyValue(entry.Key, map, depth + 1), value = CopyValue(entry.Value, map, depth + 1);
                    if (key != Skip && key != null && value != Skip) copy[key] = value;
                }
                return copy;
            }
            if (t.IsValueType)
            {
                if (PlainValue(t)) return v;
            }
            else if (t.Assembly != typeof(Object).Assembly && (!t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace?.StartsWith("System") == true))
            {
                return Skip;
            }
            // Each occurrence of a shared object gets its own clone, so [SerializeReference]
            // fields that pointed to one object point to separate copies afterwards, while Unity
            // keeps such references shared within the copied object.
            object clone = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : CreatePlain(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        private static bool PlainValue(Type t) =>
            Plan(t).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && PlainValue(f.FieldType)));

        private static object CreatePlain(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
