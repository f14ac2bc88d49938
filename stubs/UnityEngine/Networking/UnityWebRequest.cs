// Stands in for UnityEngine.Networking (UnityWebRequest, its download and upload handlers, WWWForm):
// requests go over HttpClient. SendWebRequest starts the request and returns an AsyncOperation that is
// done when the reply has been read into the download handler (or the request failed or timed out).
// The setting WELNOTRA_BACKEND_URL (or UnityWebRequest.BackendUrl) sends every request to the backend
// stand-in on this machine, keeping the path: the code's host names stay as they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => _request = request;

        public override bool isDone => _request.isDone;

        public override float progress => _request.downloadProgress;

        internal void Finish() => Complete();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public const string kHttpVerbGET = "GET";

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler {UseCookies = false})
            {Timeout = System.Threading.Timeout.InfiniteTimeSpan};

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
        private CancellationTokenSource _cancel;
        private volatile bool _isDone;
        private volatile bool _aborted;
        private long _downloadedBytes;
        private long _expectedBytes = -1;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method) : this(url, method, null, null)
        {
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }

        /// <summary>Seconds before the request is given up; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone => _isDone;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public ulong downloadedBytes => (ulong) Interlocked.Read(ref _downloadedBytes);

        public float downloadProgress
        {
            get
            {
                if (_isDone) return 1f;
                var expected = Interlocked.Read(ref _expectedBytes);
                return expected <= 0 ? 0f : Math.Min(1f, (float) Interlocked.Read(ref _downloadedBytes) / expected);
            }
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(),
                new UploadHandlerRaw(formData.data) {contentType = formData.headers["Content-Type"]});
            return request;
        }

        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;

        public string GetResponseHeader(string name)
        {
            lock (this)
                return _responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            _operation = new UnityWebRequestAsyncOperation(this);
            _cancel = timeout > 0
                ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout))
                : new CancellationTokenSource();
            Task.Run(Run);
            return _operation;
        }

        public void Abort()
        {
            if (_isDone) return;
            _aborted = true;
            _cancel?.Cancel();
        }

        private async Task Run()
        {
            try
            {
                using var message = BuildMessage();
                using var response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token);
                responseCode = (long) response.StatusCode;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers))
                    headers[h.Key] = string.Join(", ", h.Value);
                lock (this) _responseHeaders = headers;
                if (response.Content.Headers.ContentLength is long length)
                {
                    Interlocked.Exchange(ref _expectedBytes, length);
                    downloadHandler?.Expect(length);
                }

                using (var stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                    {
                        downloadHandler?.ReceiveData(buffer, read);
                        Interlocked.Add(ref _downloadedBytes, read);
                    }
                }

                try
                {
                    downloadHandler?.Complete();
                }
                catch (Exception e)
                {
                    Finish(Result.DataProcessingError, e.Message);
                    return;
                }

                if (responseCode >= 400)
                    Finish(Result.ProtocolError, $"HTTP/1.1 {responseCode} {response.ReasonPhrase}");
                else
                    Finish(Result.Success, null);
            }
            catch (OperationCanceledException)
            {
                downloadHandler?.Abort();
                Finish(Result.ConnectionError, _aborted ? "Request aborted" : "Request timeout");
            }
            catch (Exception e)
            {
                downloadHandler?.Abort();
                Finish(Result.ConnectionError, e is HttpRequestException ? "Cannot connect to destination host" : e.Message);
            }
        }

        /// <summary>
        /// The network setting of this machine: when WELNOTRA_BACKEND_URL is set (the backend stand-in on
        /// this machine), every request goes there with its path and query kept, whatever host it names.
        /// </summary>
        public static string BackendUrl = Environment.GetEnvironmentVariable("WELNOTRA_BACKEND_URL");

        private static Uri Redirected(string url)
        {
            var uri = new Uri(url);
            // File urls are never redirected, and every other url takes BackendUrl's scheme, host
            // and port in place of its own, which Unity never does.
            return string.IsNullOrEmpty(BackendUrl) || uri.IsFile ? uri : new Uri(BackendUrl.TrimEnd('/') + uri.PathAndQuery);
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), Redirected(url));
            var data = uploadHandler?.data;
            if (data != null) message.Content = new ByteArrayContent(data);

            foreach (var header in _requestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    continue;
                }

                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (message.Content != null && message.Content.Headers.ContentType == null)
                message.Content.Headers.ContentType =
                    MediaTypeHeaderValue.Parse(uploadHandler.contentType ?? "application/octet-stream");
            return message;
        }

        private void Finish(Result outcome, string message)
        {
            result = outcome;
            error = message;
            _isDone = true;
            _operation.Finish();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }

        public virtual byte[] data => null;

        public virtual string text
        {
            get
            {
                var bytes = data;
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        public string error { get; protected set; }

        internal virtual void Expect(long length)
        {
        }

        internal abstract void ReceiveData(byte[] buffer, int length);

        internal virtual void Complete() => isDone = true;

        internal virtual void Abort()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        public override byte[] data
        {
            get
            {
                lock (_buffer) return _buffer.ToArray();
            }
        }

        internal override void ReceiveData(byte[] buffer, int length)
        {
            lock (_buffer) _buffer.Write(buffer, 0, length);
        }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        private FileStream _file;

        public DownloadHandlerFile(string path)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            _file = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public override string text => throw new NotSupportedException("Raw data access is not supported");

        internal override void ReceiveData(byte[] buffer, int length) => _file.Write(buffer, 0, length);

        internal override void Complete()
        {
            _file?.Dispose();
            _file = null;
            base.Complete();
        }

        internal override void Abort()
        {
            _file?.Dispose();
            _file = null;
        }

        public override void Dispose()
        {
            _file?.Dispose();
            _file = null;
        }
    }

    public class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        private Texture2D _texture;

        public Texture2D texture
        {
            get
            {
                if (_texture != null || !isDone) return _texture;
                var t = new Texture2D(0, 0);
                return _texture = t.LoadImage(data) ? t : null;
            }
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public virtual byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }
}

namespace UnityEngine
{
    /// <summary>Stands in for UnityEngine.WWWForm: text fields sent url-encoded.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) =>
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));

        public Dictionary<string, string> headers => new Dictionary<string, string>
            {{"Content-Type", "application/x-www-form-urlencoded"}};

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}
