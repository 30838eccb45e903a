// Stand-in for Unity's WWW: fetches a file:// or http(s):// address on a background task; isDone turns true at the first frame after it ends.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private volatile bool done;
        private readonly int frame = Time.frameCount;
        private byte[] result = new byte[0];
        private string failure;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        // As in Unity, the state changes between frames: never done in the frame the request was made.
        public bool isDone => done && Time.frameCount > frame;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? result : new byte[0];

        public override bool keepWaiting => !isDone;

        // Releases the downloaded bytes.
        public void Dispose() => result = new byte[0];

        private async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    result = await File.ReadAllBytesAsync(uri.LocalPath);
                }
                else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    using HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode) result = await response.Content.ReadAsByteArrayAsync();
                    else failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                else
                {
                    failure = "Unsupported URL scheme: " + uri.Scheme;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }
}
