// Stand-in for Unity's Animator (keeps the parameters it is given, plays nothing), AnimationClip and Avatar.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class Animator : Behaviour
    {
        // No controller runs here: the parameters are the ones set so far, and a trigger stays set.
        [NonSerialized] private Dictionary<string, AnimatorControllerParameterType> types;
        [NonSerialized] private Dictionary<string, bool> bools;

        private Dictionary<string, AnimatorControllerParameterType> Types => types ??= new Dictionary<string, AnimatorControllerParameterType>();
        private Dictionary<string, bool> Bools => bools ??= new Dictionary<string, bool>();

        public float speed = 1f;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var pair in Types) list.Add(new AnimatorControllerParameter { name = pair.Key, type = pair.Value });
                return list.ToArray();
            }
        }

        public bool GetBool(string name)
        {
            // A name that was never set gives false silently here; Unity logs a warning that the
            // parameter does not exist, and also returns false.
            return Bools.TryGetValue(name, out bool value) && value;
        }

        public void SetBool(string name, bool value)
        {
            Types[name] = AnimatorControllerParameterType.Bool;
            Bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            Types[name] = AnimatorControllerParameterType.Trigger;
            Bools[name] = true;
        }
    }

    public class AnimationClip : Object
    {
    }

    public class Avatar : Object
    {
    }
}
