// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the type of the event data the UI passes along.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}
