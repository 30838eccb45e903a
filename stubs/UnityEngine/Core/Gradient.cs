// Stand-in for Unity's UnityEngine.Gradient: no keys are set here, so each gradient is Unity's default, white at full alpha.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }
}
