// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (with UnityWebRequestAsyncOperation): real HTTP through HttpClient, off the main thread.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private byte[] body;
        private string contentType;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            return new UnityWebRequest(uri, "POST")
            {
                downloadHandler = new DownloadHandlerBuffer(),
                body = Encoding.UTF8.GetBytes(postData ?? ""),
                contentType = contentType
            };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            operation.task = Send(operation);
            return operation;
        }

        private async Task Send(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    if (!string.IsNullOrEmpty(contentType))
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                }
                using HttpResponseMessage response = await Client.SendAsync(message, cancel.Token).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                string failure = null;
                bool stored = downloadHandler == null || downloadHandler.Receive(data, out failure);
                if (!response.IsSuccessStatusCode)
                {
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
                else if (!stored)
                {
                    error = failure;
                    result = Result.DataProcessingError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (Exception e)
            {
                // The error text is the .NET exception's message, not Unity's own wording such as
                // "Cannot resolve destination host".
                error = cancel.IsCancellationRequested ? "Request aborted" : e.InnerException?.Message ?? e.Message;
                result = Result.ConnectionError;
            }
            // After the awaits above, this usually runs on a thread-pool thread, so the fields are
            // set and the operation completes off the main thread, where Unity would finish the
            // request.
            operation.Complete();
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }

        /// <summary>Lets async code await the request; it resumes once result and error are set.</summary>
        public TaskAwaiter GetAwaiter() => task.GetAwaiter();
    }
}
