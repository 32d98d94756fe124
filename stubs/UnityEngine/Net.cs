// Stand-in for Unity's networking (WWW, UnityWebRequest): real HTTP through HttpClient, every
// http(s) request sent to GAME_SERVER_URL's origin when it is set (path and query kept);
// file paths and file:// URLs are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal class Response
    {
        public long code;
        public byte[] body = new byte[0];
        public string error;
    }

    internal static class Http
    {
        /// <summary>
        /// Requests here give up after 30 seconds and then report the connect error below, while
        /// UnityWebRequest's timeout defaults to none.
        /// </summary>
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        static string Redirect(string url)
        {
            var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) return url;
            return server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        public static async Task<Response> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            var response = new Response();
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                string path = url.StartsWith("file://") ? url.Substring(7) : url;
                if (File.Exists(path)) response.body = File.ReadAllBytes(path);
                else response.error = "Couldn't open file " + path;
                return response;
            }
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
                string contentType = null;
                foreach (var header in headers)
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = header.Value;
                    else request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using (var reply = await client.SendAsync(request))
                {
                    response.code = (long)reply.StatusCode;
                    response.body = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) response.error = "HTTP/1.1 " + response.code + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
            {
                response.error = "Cannot connect to destination host";
            }
            return response;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        Task<Response> task;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            task = Http.Send("GET", url, null, new Dictionary<string, string>());
        }

        public override bool keepWaiting { get { return !task.IsCompleted; } }
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return task.Result.error; } }
        public byte[] bytes { get { return task.Result.body; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.Decode(bytes); } }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes); }

        // The downloaded data is released; reading it afterwards fails.
        public void Dispose() { task = null; }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        public byte[] data { get; private set; }
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandlerBuffer
    {
        internal byte[] bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone { get { return task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url;
        public string method;
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData) };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // The handlers and their data are released; reading them afterwards fails.
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        /// <summary>
        /// Each call sends the request again here, whereas UnityWebRequest sends only once and
        /// throws on a second call.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var task = Http.Send(method, url, uploadHandler == null ? null : uploadHandler.data, headers).ContinueWith(t =>
            {
                responseCode = t.Result.code;
                error = t.Result.error;
                downloadHandler.bytes = t.Result.body;
            });
            return new UnityWebRequestAsyncOperation { task = task };
        }
    }
}
