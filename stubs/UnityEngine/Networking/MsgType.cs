// Stand-in for UNET's MsgType: the system message numbers raised to handlers when a connection opens or closes.
namespace UnityEngine.Networking
{
    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }
}
