// Stand-in for Unity's Object.Instantiate: copies a GameObject with its children, components and field values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CopyHierarchy(go, parent, out _);
                case Component c:
                    CopyHierarchy(c.gameObject, parent, out Dictionary<object, object> map);
                    return (Object)map[c];
                case ScriptableObject so:
                    ScriptableObject soCopy = ScriptableObject.CreateRaw(so.GetType());
                    Serialization.CopyFields(so, soCopy, NewMap());
                    soCopy.name = so.name + "(Clone)";
                    ScriptableObject.SendCreated(soCopy);
                    return soCopy;
                default:
                    Object copy = original.ShallowCopy();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        private static Dictionary<object, object> NewMap() => new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        private static GameObject CopyHierarchy(GameObject original, Transform parent, out Dictionary<object, object> map)
        {
            Dictionary<object, object> m = NewMap();
            map = m;
            GameObject result = null;
            Engine.Assemble(() =>
            {
                List<Component> originals = new List<Component>();
                GameObject copy = CopyObject(original, m, originals);
                foreach (Component c in originals) Serialization.CopyFields(c, m[c], m);
                copy.name = original.name + "(Clone)";
                Transform t = copy.transform;
                if (parent != null)
                {
                    t.parentTransform = parent;
                    parent.children.Add(t);
                }
                result = copy;
            });
            Engine.Activate(result);
            return result;
        }

        // Creates the objects and empty components of the copy; fields are copied once every reference target exists.
        private static GameObject CopyObject(GameObject original, Dictionary<object, object> map, List<Component> originals)
        {
            Transform ot = original.transform;
            GameObject copy = ot is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.tag = original.tag;
            copy.layer = original.layer;
            if (!original.activeSelf) copy.SetActive(false);
            map[original] = copy;
            Transform t = copy.transform;
            map[ot] = t;
            t.localPosition = ot.localPosition;
            t.localRotation = ot.localRotation;
            t.localScale = ot.localScale;
            // Besides the local position, rotation and scale, only the anchors and the size delta
            // of a RectTransform are copied; Unity's copy also keeps the pivot and every other
            // rect setting.
            if (ot is RectTransform orect && t is RectTransform rect)
            {
                rect.anchorMin = orect.anchorMin;
                rect.anchorMax = orect.anchorMax;
                rect.sizeDelta = orect.sizeDelta;
            }
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                copy.components.Add(cc);
                map[c] = cc;
                originals.Add(c);
            }
            foreach (Transform child in ot.children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map, originals);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
