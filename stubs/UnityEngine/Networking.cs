// Stand-in for UnityEngine.Networking: UnityWebRequest and its handlers, doing real HTTP through
// HttpClient. The request completes within SendWebRequest; the coroutine that yields it goes on
// at the next frame.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests give up after 10 seconds and then report the connection error, unlike Unity,
        /// whose default timeout of 0 sets no limit.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string url;
        private readonly string method;
        private readonly HttpRequestMessage request;

        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            request = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public static UnityWebRequest Get(string url) =>
            new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value)
        {
            if (!request.Headers.TryAddWithoutValidation(name, value))
                (request.Content ??= new ByteArrayContent(Array.Empty<byte>())).Headers.TryAddWithoutValidation(name, value);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (uploadHandler != null)
            {
                var content = new ByteArrayContent(uploadHandler.data);
                if (request.Content != null)
                    foreach (var header in request.Content.Headers) content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                request.Content = content;
            }
            try
            {
                using var response = client.Send(request);
                responseCode = (long)response.StatusCode;
                string body = response.Content.ReadAsStringAsync().Result;
                if (downloadHandler != null) downloadHandler.text = body;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is AggregateException)
            {
                error = "Cannot connect to destination host (" + method + " " + url + ")";
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() => request.Dispose();
    }
}
