// Plain stand-in for Unity's engine: Object (identity, fake null, Instantiate with hierarchy cloning, Destroy, Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public override string ToString() => $"{name} ({GetType().FullName})";
        /// <summary>
        /// Plain reference identity, so a destroyed object does not equal null through Equals as it
        /// does in Unity, where Equals uses the same fake-null check as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            EngineHost.pendingDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var c in EngineHost.components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset) return c;
            return null;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone;
            EngineHost.suspend++;
            try
            {
                clone = Cloner.CloneTree(src, map);
                foreach (var pair in map) Cloner.CopyObject(pair.Key, pair.Value, map);
                clone.name = src.name + "(Clone)";
                if (parent is not null) clone.transform.SetParent(parent, false);
            }
            finally { EngineHost.suspend--; }
            EngineHost.Activated(clone);
            return map[original];
        }
    }

    /// <summary>Copies a hierarchy and its components' field values, remapping references that point inside it.</summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.m_ActiveSelf = src.activeSelf;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (c is not Transform) map[c] = go.Attach(c.GetType());
            foreach (Transform child in src.transform)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        internal static void CopyObject(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is Transform st) ((Transform)dst).CopyLocal(st);
            else if (src is Component)
            {
                CopyFields(src, dst, map, 0);
                if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (Map(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool Map(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                // Structs are copied as they are, so an Object reference held inside a struct
                // still points into the original hierarchy, unlike Unity, which remaps it.
                case null: case string: case ValueType: return true;
                case Object o: result = map.TryGetValue(o, out var m) ? m : o; return true;
                case Delegate: return false;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map, depth, out var e) ? e : a.GetValue(i), i);
                    result = arr; return true;
                case UnityEventBase ev:
                    var nev = (UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                    foreach (var d in ev.calls)
                        nev.calls.Add(d.Target is Object target && map.TryGetValue(target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d);
                    result = nev; return true;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Map(item, map, depth, out var e) ? e : item);
                result = list; return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && depth < 10)
            {
                result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, result, map, depth + 1);
                return true;
            }
            return false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable is called here, unlike Unity's CreateInstance.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
