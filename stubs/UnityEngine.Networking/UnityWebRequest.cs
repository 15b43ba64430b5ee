// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP with System.Net.Http, to this machine only (any other host fails as an unreachable one would); it completes on the engine's main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        // A url-encoded form body, as Unity sends it; an empty form sends no body.
        public static UnityWebRequest PostWwwForm(string uri, string form)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (!string.IsNullOrEmpty(form))
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(form)))
                    { contentType = "application/x-www-form-urlencoded" };
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            operation = new UnityWebRequestAsyncOperation(this);
            Task<(Result, string, byte[])> exchange = Exchange();
            FramePump.Until(() =>
            {
                if (!exchange.IsCompleted) return false;
                (Result r, string err, byte[] body) = exchange.Result;
                error = err;
                downloadHandler?.Receive(body);
                result = r;
                operation.Complete();
                return true;
            });
            return operation;
        }

        async Task<(Result, string, byte[])> Exchange()
        {
            // Only http and https are accepted here, so a file: url fails with a connection error.
            // Unity's UnityWebRequest can read local files through file: urls.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsLoopback || (uri.Scheme != "http" && uri.Scheme != "https"))
                return (Result.ConnectionError, "Cannot resolve destination host", Array.Empty<byte>());
            var message = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in headers)
            {
                if (!h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                else if (message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                int code = (int)response.StatusCode;
                return code >= 400
                    ? (Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, body)
                    : (Result.Success, null, body);
            }
            catch (TaskCanceledException)
            {
                // In this stub a request that gets no answer fails after HttpClient's default
                // 100-second timeout. In Unity, UnityWebRequest.timeout defaults to 0, which means
                // the request waits without a limit.
                return (Result.ConnectionError, "Request timeout", Array.Empty<byte>());
            }
            catch (HttpRequestException)
            {
                return (Result.ConnectionError, "Cannot connect to destination host", Array.Empty<byte>());
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub. It neither aborts a request in flight nor disposes
        /// the upload and download handlers, both of which Unity's Dispose does by default.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public bool isDone { get; private set; }
        internal void Receive(byte[] body)
        {
            data = body;
            isDone = true;
        }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
