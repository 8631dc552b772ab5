// Stand-in for Unity's UnityWebRequest: reads file:// and http(s):// addresses for real.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Unity's requests have no timeout unless one is set; here each HTTP fetch gives up after
        /// 30 seconds and ends as a connection error.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string url;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Task.Run(Fetch));
        }

        async Task Fetch()
        {
            try
            {
                // An address with no scheme is a path on this machine, as the scripts pass for custom audio.
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    uri = new Uri(Path.GetFullPath(url));
                byte[] data;
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
                    data = await File.ReadAllBytesAsync(uri.LocalPath);
                }
                else if (uri.Scheme == "http" || uri.Scheme == "https")
                {
                    using HttpResponseMessage response = await http.GetAsync(uri);
                    if (!response.IsSuccessStatusCode)
                    {
                        Fail(Result.ProtocolError, "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
                        return;
                    }
                    data = await response.Content.ReadAsByteArrayAsync();
                }
                else { Fail(Result.ConnectionError, "Unsupported protocol"); return; }
                if (downloadHandler != null) downloadHandler.data = data;
                result = Result.Success;
            }
            catch (Exception e)
            {
                Fail(Result.ConnectionError, e is HttpRequestException || e is TaskCanceledException ? "Cannot connect to destination host" : e.Message);
            }
        }

        void Fail(Result r, string message)
        {
            error = message;
            result = r;
        }

        /// <summary>
        /// Does nothing, where Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    // What SendWebRequest returns: a coroutine that yields it waits until the request is done.
    public partial class UnityWebRequestAsyncOperation : YieldInstruction
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            this.task = task;
        }

        internal override bool KeepWaiting(Coroutine waiter)
        {
            return !task.IsCompleted;
        }
    }

    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }

    public static partial class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip(uri, audioType));
    }
}
