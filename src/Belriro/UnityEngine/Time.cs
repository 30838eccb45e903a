// The namespace of Belriro's time helpers, which MainMenuSceneManager imports. None of its members
// are used, and it must not declare Time or WaitForSecondsRealtime, which would make those names
// ambiguous there.
namespace Belriro.UnityEngine.Time
{
}
