// Stand-in for Unity's ParticleSystem: only whether it plays is kept, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;

        public void Stop(bool withChildren = true)
        {
            if (!withChildren)
            {
                isPlaying = false;
                return;
            }
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.isPlaying = false;
        }
    }
}
