// The builders' helper: makes GameObjects with the game's components, sets serialized fields by name, fills placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class B
    {
        /// <summary>
        /// Instance members of any visibility are searched, so private serialized fields such as
        /// Image's m_Sprite can be set by name as well as public ones.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A UI-ready object (with a RectTransform), placed under the parent when one is given.</summary>
        public static GameObject Object(string name, GameObject parent = null)
        {
            // The RectTransform is requested at construction, so every object made here has UI
            // layout from the start, before any Canvas is added.
            GameObject go = new GameObject(name, typeof(RectTransform));
            // With worldPositionStays false, the child keeps its own local position and scale
            // instead of having them adjusted to preserve its world placement under the parent.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Adds a component and sets its fields: B.Add&lt;T&gt;(go, ("field", value), ...).</summary>
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component =>
            Set(go.AddComponent<T>(), fields);

        /// <summary>A new child object carrying one component with the given fields.</summary>
        public static T Child<T>(GameObject parent, string name, params (string field, object value)[] fields) where T : Component =>
            Add<T>(Object(name, parent), fields);

        /// <summary>Sets fields (private ones too) or settable properties by name; arrays and lists convert into each other.</summary>
        public static T Set<T>(T target, params (string field, object value)[] fields)
        {
            // Pairs are applied in order, so if a name appears twice the later value wins.
            foreach (var (name, value) in fields)
            {
                FieldInfo f = FindField(target.GetType(), name);
                // A property is looked up only when no field of that name exists anywhere in the
                // class chain, so a field always takes precedence over a property of the same
                // name.
                PropertyInfo p = f == null ? target.GetType().GetProperty(name, AnyInstance) : null;
                // The member's declared type drives the conversion. An unknown name throws
                // ArgumentException, and any pairs before it have already been applied.
                Type type = f?.FieldType ?? p?.PropertyType ?? throw new ArgumentException(target.GetType().Name + " has no field " + name);
                object converted = Convert(value, type);
                if (f != null) f.SetValue(target, converted);
                else p.SetValue(target, converted);
            }
            // Returning the target lets Add and Child create and configure a component in one
            // expression.
            return target;
        }

        /// <summary>Gives every still-null serialized Component or GameObject field under root a blank child object.</summary>
        public static void FillPlaceholders(GameObject root) => FillPlaceholders(root, 0);

        private static void FillPlaceholders(GameObject root, int depth)
        {
            // Placeholders are filled at depths 0 through 3, and the call at depth 4 returns. This
            // bounds chains where a placeholder's new component has its own empty component
            // fields.
            if (depth > 3) return;
            // Inactive children are included. The component list is taken before any placeholder
            // is added, so new placeholders are filled only through the recursive call below.
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type type = f.FieldType;
                    // Abstract component types are left alone because AddComponent cannot create
                    // them.
                    bool isObject = type == typeof(GameObject), isComponent = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
                    // Fields already holding an object are kept. The cast makes the comparison use
                    // Unity's equality, under which a destroyed object also counts as empty.
                    if (!isObject && !isComponent || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    // The placeholder is named after the field and parented under the object that
                    // owns the component.
                    GameObject placeholder = Object(f.Name, c.gameObject);
                    if (isObject) f.SetValue(c, placeholder);
                    else
                    {
                        // A component of that type already on the new object, such as its
                        // RectTransform, is reused rather than added again.
                        f.SetValue(c, placeholder.GetComponent(type) ?? placeholder.AddComponent(type));
                        FillPlaceholders(placeholder, depth + 1);
                    }
                }
        }

        /// <summary>
        /// Walks the type and each base one declared level at a time, because a reflection lookup
        /// on the derived type does not return private fields declared in its bases. The nearest
        /// declaration of the name wins.
        /// </summary>
        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // The walk stops at MonoBehaviour or Component, so engine base-class fields are never
            // filled. A field qualifies if it is public or marked SerializeField, and is neither
            // NonSerialized nor readonly.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        private static object Convert(object value, Type type)
        {
            // Null, and any value already of the target type, pass through unchanged.
            if (value == null || type.IsInstanceOfType(value)) return value;
            // Strings are enumerable but are excluded here, so a string is never split into
            // characters.
            if (value is IEnumerable items && !(value is string))
            {
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    // Items are converted one by one into a List of the element type. For example,
                    // two GameObjects given for an Image[] field become an array of each object's
                    // Image.
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object item in items) list.Add(Convert(item, element));
                    if (!type.IsArray) return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
            }
            // A GameObject given for a component field becomes that object's component of the
            // field's type.
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (value is Component c && type == typeof(GameObject)) return c.gameObject;
            // Enum.ToObject accepts the underlying number, so 2 given for an enum field becomes
            // the member whose value is 2.
            if (type.IsEnum) return Enum.ToObject(type, value);
            // Anything else, such as an int for a float field, goes through ChangeType with
            // invariant culture. Values that are not convertible throw.
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
