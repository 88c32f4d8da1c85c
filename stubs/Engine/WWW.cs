// Stand-in for Unity's WWW download class: http through HttpClient (so the http_proxy setting applies)
// and file:// from disk; texture decodes the bytes with StbImageSharp.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        byte[] bytes = new byte[0];
        volatile bool done;

        // Starts at once.
        public WWW(string url) => Task.Run(() => Fetch(url));

        public bool isDone => done;
        // null on success.
        public string error { get; private set; }
        // 1 once a response or the whole file arrived, 0 while nothing did.
        public float progress { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes);

        // Releases the downloaded bytes.
        public void Dispose() => bytes = new byte[0];

        public Texture2D texture
        {
            get
            {
                ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(image.Width, image.Height, image.Data);
            }
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    using HttpResponseMessage response = await client.GetAsync(url);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                progress = 1;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}
