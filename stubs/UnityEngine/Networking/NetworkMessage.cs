// Stand-in for UNET's NetworkMessage and NetworkMessageDelegate: a received message handed to a registered handler.
using System.IO;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        private readonly byte[] payload;

        internal NetworkMessage(byte[] payload)
        {
            this.payload = payload;
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            if (payload != null)
            {
                message.Read(new BinaryReader(new MemoryStream(payload)));
            }
            return message;
        }
    }
}
