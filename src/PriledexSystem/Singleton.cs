namespace PriledexSystem
{
    /// <summary>
    /// Base of the Priledex services (<see cref="IdentityManager"/>). It behaves as the game's own
    /// global singleton: the instance in the scene, else one made from the class's prefab.
    /// </summary>
    public abstract class Singleton<T> : global::Singleton<T> where T : UnityEngine.MonoBehaviour
    {
    }
}
