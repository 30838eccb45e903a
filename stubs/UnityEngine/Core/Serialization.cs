// Stand-in for Unity's serializer rules: which fields are serialized, their empty defaults, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly stubs = typeof(Object).Assembly;

        private static bool IsCoreType(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ValueType);

        // Public or [SerializeField] instance fields of a type Unity can serialize, base classes included.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serialized)
            {
                if (serialized.TryGetValue(type, out FieldInfo[] fields)) return fields;
                fields = Collect(type, f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType));
                serialized[type] = fields;
                return fields;
            }
        }

        // What Instantiate copies: serialized fields of the game's types; every field not marked [NonSerialized] of a stand-in.
        private static FieldInfo[] CopiedFields(Type type)
        {
            lock (copied)
            {
                if (copied.TryGetValue(type, out FieldInfo[] fields)) return fields;
                FieldInfo[] rule = SerializedFields(type);
                fields = Collect(type, f => f.DeclaringType.Assembly == stubs || Array.IndexOf(rule, f) >= 0);
                copied[type] = fields;
                return fields;
            }
        }

        private static FieldInfo[] Collect(Type type, Predicate<FieldInfo> keep)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && keep(f)) list.Add(f);
            return list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            Type element = ElementType(t);
            if (element != null) return ElementType(element) == null && IsSerializable(element);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // The element type of an array or List<T>, else null.
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static bool IsPlainSerializable(Type t) =>
            IsSerializable(t) && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null;

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // As Unity's loader: null strings, lists, arrays and serializable classes become empty values.
        internal static void FillDefaults(object obj, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || f.GetValue(obj) != null) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (ElementType(t) != null) f.SetValue(obj, Activator.CreateInstance(t));
                else if (IsPlainSerializable(t) && depth < 7)
                {
                    object value = NewInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // References to objects inside the copied hierarchy point into the copy; other Unity objects stay shared.
        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate d) return CopyDelegate(d, map);
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[v] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return copy;
            }
            if (system) return v;
            object result = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : NewInstance(t);
            // Shared references to one plain object stay shared in the copy, where Unity's
            // serializer gives each field its own copy of a [Serializable] class.
            if (!t.IsValueType) map[v] = result;
            CopyFields(v, result, map);
            return result;
        }

        private static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate call in d.GetInvocationList())
            {
                Delegate one = call.Target is Object target && map.TryGetValue(target, out object copy)
                    ? Delegate.CreateDelegate(call.GetType(), copy, call.Method)
                    : call;
                result = Delegate.Combine(result, one);
            }
            return result;
        }
    }
}
