// Stand-in for Unity's message dispatch: finds Awake, Start, Update, ... (public or private) by reflection, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        private static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            lock (cache)
            {
                if (cache.TryGetValue(key, out MethodInfo found)) return found;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(flags))
                        if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) { found = m; break; }
                cache[key] = found;
                return found;
            }
        }

        // Calls a message with no arguments; an exception is logged as Unity does and the frame goes on.
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            return m == null ? null : Invoke(m, target, null);
        }

        internal static IEnumerator CallForEnumerator(object target, string name, object value)
        {
            MethodInfo m = value != null ? Find(target.GetType(), name, 1) : null;
            if (m != null) return Invoke(m, target, new[] { value }) as IEnumerator;
            m = Find(target.GetType(), name, 0);
            return m == null ? null : Invoke(m, target, null) as IEnumerator;
        }

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
