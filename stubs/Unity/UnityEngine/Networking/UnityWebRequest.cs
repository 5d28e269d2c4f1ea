// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP GET through a shared HttpClient.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(Task task)
            : base(task)
        {
        }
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

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; }

        // Seconds; 0 means no timeout.
        public int timeout { get; set; }

        public Result result { get; private set; }

        public string error { get; private set; }

        public ulong downloadedBytes { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>
        /// Each call starts a fresh GET here, while Unity throws InvalidOperationException when a
        /// request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(RunAsync());
        }

        private async Task RunAsync()
        {
            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(_abort.Token);
            if (timeout > 0)
            {
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }

            try
            {
                using var response = await Client.GetAsync(url, cancel.Token).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                downloadHandler.data = body;
                downloadedBytes = (ulong)body.Length;
                if (response.IsSuccessStatusCode)
                {
                    result = Result.Success;
                }
                else
                {
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
            }
            catch (OperationCanceledException)
            {
                error = _abort.IsCancellationRequested ? "Request aborted" : "Request timeout";
                result = Result.ConnectionError;
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        public void Dispose()
        {
            _abort.Cancel();
        }
    }
}
