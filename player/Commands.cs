// Typed lines standing in for taps: "<Type>[#index|@object] <Method> [args...]", "press <Object>[#index]", "screen", "wait N".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// Text commands act on the live scene. Execute splits a line and routes it to Screen, Press, a
    /// wait on Runner, or Call. Call finds a static class or an active component by type name and
    /// reaches a public member through reflection, parsing each string argument to its parameter's
    /// type. Type lookups are kept in a static cache that the code here never clears.
    /// </summary>
    public static class Commands
    {
        /// <summary>Runs one line and answers what it prints ("" when nothing); errors come back as one "error: ..." line.</summary>
        public static string Execute(string line)
        {
            // An empty or all-blank line gives no words and prints nothing.
            List<string> words = Split(line);
            if (words.Count == 0) return "";
            try
            {
                // A missing word, as in a bare "press", makes words[1] throw, and the catch below
                // reports it as an error line.
                switch (words[0])
                {
                    case "screen": return Screen();
                    case "press": return Press(words[1]);
                    case "wait":
                        // Invariant culture makes "0.5" mean half a second whatever the device
                        // locale.
                        Runner.Seconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                        return "";
                    default:
                        // The second word names the member and the rest are its arguments. A lone
                        // target word gives an empty member name.
                        return Call(words[0], words.Count > 1 ? words[1] : "", words.Skip(2).ToArray());
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown inside an invoked member arrive wrapped by reflection.
                // Unwrapping reports the member's own error type and message.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                // Newlines in the message are flattened so each error stays on one line.
                return "error: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ');
            }
        }

        // Words split on spaces; double quotes group words with spaces.
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                // A quote toggles quoting and marks a word as present. So `Foo Set "a b" ""` gives
                // Foo, Set, "a b" and an empty argument.
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    // The any flag, not the word's length, decides whether a word ends here, so
                    // runs of blanks add no words.
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(ch); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        private static string Call(string target, string member, string[] args)
        {
            string typeName = target, objectName = null;
            int index = 0;
            // Only the first # or @ counts: "Hero#2" selects the third match, and "Hero@Panel"
            // keeps only components on an object named Panel.
            int at = target.IndexOfAny(new[] { '#', '@' });
            if (at >= 0)
            {
                typeName = target.Substring(0, at);
                // A non-numeric index makes int.Parse throw, and that comes back as an error line.
                if (target[at] == '#') index = int.Parse(target.Substring(at + 1));
                else objectName = target.Substring(at + 1);
            }
            List<Type> types = FindTypes(typeName);
            if (types.Count == 0) throw new ArgumentException("no type " + typeName);
            // A static class, or a static member of a component class (as UFE has), needs no instance.
            Type type = types.FirstOrDefault(t => t.IsAbstract && t.IsSealed || FindMethod(t, member, args.Length, true) != null);
            object instance = null;
            // Without a static target, components of every matching type are gathered. Distinct
            // drops one found under several types, and the chosen instance's runtime type is then
            // used for the member lookup.
            if (type == null)
            {
                List<Component> found = types.SelectMany(t => Object.FindObjectsOfType(t)).OfType<Component>().Distinct()
                    .Where(c => objectName == null || c.gameObject.name == objectName).ToList();
                // Without an index the first component found is used, in the order
                // FindObjectsOfType returns them.
                if (index >= found.Count)
                    throw new ArgumentException("no active " + target + " (" + found.Count + " active)");
                instance = found[index];
                type = instance.GetType();
            }
            return Invoke(type, instance, member, args);
        }

        // A tap on the active Button (onClick) or Toggle (flips isOn) of the object with that name; the newest one, or the #index-th.
        // As in Unity, a tap does not reach it when it or a CanvasGroup above it is not interactable or blocks no raycasts.
        private static string Press(string target)
        {
            int at = target.IndexOf('#');
            string name = at >= 0 ? target.Substring(0, at) : target;
            // Only Buttons and Toggles whose object name matches exactly are candidates. Other
            // Selectables, such as sliders, are ignored.
            List<UnityEngine.UI.Selectable> found = Object.FindObjectsOfType<UnityEngine.UI.Selectable>()
                .Where(s => s.gameObject.name == name && (s is UnityEngine.UI.Button || s is UnityEngine.UI.Toggle)).ToList();
            // Without #index the last match in the found list is used. An explicit index counts
            // from 0 in the same list.
            int index = at >= 0 ? int.Parse(target.Substring(at + 1)) : found.Count - 1;
            if (index < 0 || index >= found.Count) throw new ArgumentException("no active button " + target + " (" + found.Count + " active)");
            UnityEngine.UI.Selectable selectable = found[index];
            bool reachable = selectable.interactable;
            // Every ancestor's CanvasGroup is checked, not only the nearest one. A disabled group
            // has no effect.
            for (Transform t = selectable.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && (!g.interactable || !g.blocksRaycasts)) reachable = false;
            if (!reachable) throw new InvalidOperationException(target + " is not interactable");
            // Setting isOn on a Toggle raises its onValueChanged. A Button's onClick is invoked
            // directly, with no pointer event.
            if (selectable is UnityEngine.UI.Toggle toggle) toggle.isOn = !toggle.isOn;
            else ((UnityEngine.UI.Button)selectable).onClick.Invoke();
            return "";
        }

        private static readonly Dictionary<string, List<Type>> typeCache = new Dictionary<string, List<Type>>();

        private static List<Type> FindTypes(string name)
        {
            if (typeCache.TryGetValue(name, out List<Type> cached)) return cached;
            // The list is stored before it is filled, and an unknown name is cached as an empty
            // list.
            List<Type> types = typeCache[name] = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                // A partly failed load still gives the types that did load, so one broken assembly
                // does not hide the rest.
                try { all = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                // Short or full names match, limited to components and static classes. A short
                // name shared across namespaces therefore yields several types.
                types.AddRange(all.Where(t => (t.Name == name || t.FullName == name)
                    && (typeof(Component).IsAssignableFrom(t) || t.IsAbstract && t.IsSealed)));
            }
            return types;
        }

        private static string Invoke(Type type, object instance, string member, string[] args)
        {
            // Only public members are reached: static ones when no instance was chosen, instance
            // ones otherwise. FlattenHierarchy adds inherited public statics.
            BindingFlags flags = Flags(instance == null);
            MethodInfo method = FindMethod(type, member, args.Length, instance == null);
            object result;
            if (method != null)
            {
                ParameterInfo[] parameters = method.GetParameters();
                // Missing trailing arguments take the parameter's default, which Fits allows only
                // for optional parameters. For example, a one-word call to M(int a, bool b =
                // false) passes b = false.
                object[] values = parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                result = method.Invoke(instance, values);
                // A void method prints nothing. Properties and fields below are only read, and
                // only when no arguments are given.
                if (method.ReturnType == typeof(void)) return "";
            }
            else if (args.Length == 0 && type.GetProperty(member, flags) is PropertyInfo property) result = property.GetValue(instance);
            else if (args.Length == 0 && type.GetField(member, flags) is FieldInfo field) result = field.GetValue(instance);
            else throw new ArgumentException(type.Name + " has no public " + member + " taking " + args.Length + " argument(s)");
            // A destroyed Unity object tests false and prints "null", just like a real null.
            return result is Object o && !o ? "null" : result?.ToString() ?? "null";
        }

        private static BindingFlags Flags(bool isStatic) =>
            BindingFlags.Public | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);

        private static MethodInfo FindMethod(Type type, string name, int count, bool isStatic)
        {
            MethodInfo[] methods = type.GetMethods(Flags(isStatic));
            // An exact-case name is preferred, with a case-insensitive match as the fallback.
            // Among overloads, the first one whose argument count fits is used.
            return methods.FirstOrDefault(m => m.Name == name && Fits(m, count))
                ?? methods.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && Fits(m, count));
        }

        private static bool Fits(MethodInfo m, int count)
        {
            ParameterInfo[] ps = m.GetParameters();
            // Generic method definitions are skipped, since no type argument can be given. The
            // count must lie between the number of required parameters and the total. For example,
            // two required plus one optional accepts 2 or 3 words.
            return !m.IsGenericMethodDefinition && count <= ps.Length && count >= ps.Count(p => !p.IsOptional);
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            // Enum names match case-insensitively.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            // Other types, such as a float from "1.5", go through ChangeType with invariant
            // culture. A type that does not support that conversion throws.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The active scene, its active screens and popups with their texts, and other texts on screen (none under a see-through CanvasGroup).</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder("scene: " + SceneManager.GetActiveScene().name);
            Component[] all = Object.FindObjectsOfType<Component>();
            // Panels are found by a base class whose simple name is BaseScreen or Popup, at any
            // depth of inheritance.
            List<Component> panels = all.Where(c => DerivesFrom(c.GetType(), "BaseScreen") || DerivesFrom(c.GetType(), "Popup")).ToList();
            // Each panel's object acts as a boundary: AppendTexts does not enter a nested panel
            // from an outer one, because the nested panel lists its own texts.
            HashSet<GameObject> panelObjects = new HashSet<GameObject>(panels.Select(c => c.gameObject));
            // Texts already printed are recorded so later passes skip them.
            HashSet<Component> shown = new HashSet<Component>();
            foreach (Component panel in panels)
            {
                string kind = DerivesFrom(panel.GetType(), "Popup") ? "popup" : "screen";
                sb.Append('\n').Append(kind).Append(' ').Append(panel.gameObject.name).Append(" (").Append(panel.GetType().Name).Append(')');
                AppendTexts(sb, panel.gameObject, panel.gameObject, panelObjects, shown);
            }
            // Root objects whose hierarchy still holds an unprinted text are then listed as "ui",
            // with their remaining texts.
            foreach (Component c in all)
                if (c.transform.parent == null && !(c is Transform) && HasText(c.gameObject, shown))
                {
                    sb.Append("\nui ").Append(c.gameObject.name);
                    AppendTexts(sb, c.gameObject, c.gameObject, panelObjects, shown);
                }
            return sb.ToString();
        }

        private static bool HasText(GameObject go, HashSet<Component> shown) =>
            go.GetComponentsInChildren<Component>().Any(c => !shown.Contains(c) && TextOf(c) != null);

        private static void AppendTexts(StringBuilder sb, GameObject panel, GameObject go, HashSet<GameObject> panels, HashSet<Component> shown)
        {
            // Descent stops at a nested panel, at an inactive object, or at a CanvasGroup with
            // alpha 0. The starting panel itself is never treated as nested.
            if (go != panel && panels.Contains(go) || !go.activeInHierarchy || go.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha == 0) return;
            foreach (Component c in go.GetComponents<Component>())
                if (!shown.Contains(c) && TextOf(c) is string text)
                {
                    // An empty text is marked as shown but not printed.
                    shown.Add(c);
                    // Newlines inside a text become " / ", so each text stays on one output line.
                    if (text.Length > 0) sb.Append("\n  ").Append(go.name).Append(": ").Append(text.Replace("\n", " / "));
                }
            foreach (Transform child in go.transform) AppendTexts(sb, panel, child.gameObject, panels, shown);
        }

        private static string TextOf(Component c)
        {
            PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            // Any component with a public string property named text counts, which covers both UI
            // Text and TextMeshPro. A disabled behaviour gives no text.
            return p != null && p.PropertyType == typeof(string) && !(c is Behaviour b && !b.enabled) ? (string)p.GetValue(c) : null;
        }

        private static bool DerivesFrom(Type type, string baseName)
        {
            // Only simple names are compared, so a class of that name in any namespace matches.
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Name == baseName) return true;
            return false;
        }
    }
}
