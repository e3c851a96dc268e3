// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP GET through System.Net.Http.HttpClient.
// The request runs asynchronously; its results are taken over on the main thread by a player-loop tick,
// which then completes the UnityWebRequestAsyncOperation (so coroutines waiting on it resume).
using System;
using System.Collections.Generic;
using System.Net;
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
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// HttpClient's default 100-second timeout applies to every request, and a request cut off
        /// by it ends as ConnectionError with "Request aborted". Unity's UnityWebRequest has no
        /// timeout by default.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private static readonly List<UnityWebRequest> InFlight = new List<UnityWebRequest>();
        private static bool _hooked;

        private Task<(long code, byte[] body, string error, Result result)> _task;
        private CancellationTokenSource _cancel;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = new CancellationTokenSource();
            _task = Fetch(new HttpRequestMessage(new HttpMethod(method), url), _cancel.Token);
            if (!_hooked) { _hooked = true; PlayerLoop.AddUpdate(Tick); }
            InFlight.Add(this);
            return _operation;
        }

        private static async Task<(long, byte[], string, Result)> Fetch(HttpRequestMessage request, CancellationToken token)
        {
            try
            {
                using var response = await Client.SendAsync(request, token).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                long code = (long)response.StatusCode;
                // Here any final status outside 200-299, such as an unfollowed 3xx, counts as
                // ProtocolError. Unity treats only codes of 400 and above as ProtocolError. Error
                // texts for failed connections come from .NET exception messages, not from Unity's
                // own messages.
                return response.IsSuccessStatusCode
                    ? (code, body, null, Result.Success)
                    : (code, body, $"HTTP/1.1 {code} {response.ReasonPhrase}", Result.ProtocolError);
            }
            catch (OperationCanceledException) { return (0, null, "Request aborted", Result.ConnectionError); }
            catch (Exception e) { return (0, null, e.InnerException?.Message ?? e.Message, Result.ConnectionError); }
            finally { request.Dispose(); }
        }

        // Main thread: finished requests hand their results over and complete their operation.
        private static void Tick()
        {
            foreach (var r in InFlight.ToArray())
            {
                if (!r._task.IsCompleted) continue;
                InFlight.Remove(r);
                var (code, body, err, res) = r._task.Result;
                r.responseCode = code;
                r.error = err;
                r.result = res;
                if (r.downloadHandler != null) r.downloadHandler.data = body;
                r.isDone = true;
                r._operation.Complete();
            }
        }

        public void Dispose()
        {
            _cancel?.Cancel();
            _cancel?.Dispose();
            _cancel = null;
        }
    }
}
