// Stand-in for Unity's UnityEngine.Assertions namespace: the game only imports it, so Assert is empty.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
