// Stand-in for OpenAI's chat completions service (api.openai.com/v1/chat/completions), reached by the OpenAI_API
// client when its ApiUrlFormat points here: an HttpListener on 127.0.0.1 (a free port) that answers a POST with a
// bearer token in OpenAI's JSON shape. Its "translation" is computed from the last user message: for
// "'<text>' do Inglês para <language>" it answers "[<language>] <text>", otherwise "[?] <message>".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OpenAIServer
{
    public sealed class ChatServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public int Port { get; }

        /// <summary>The value for OpenAIAPI.ApiUrlFormat ("{0}" the API version, "{1}" the endpoint).</summary>
        public string UrlFormat => $"http://127.0.0.1:{Port}/{{0}}/{{1}}";

        private int _answered;

        public ChatServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                int code;
                string body;
                try { (code, body) = Answer(context.Request); }
                catch (Exception e) { (code, body) = (500, Error(e.Message, "server_error")); }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        private (int, string) Answer(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.EndsWith("/chat/completions"))
                return (404, Error("Unknown request URL", "invalid_request_error"));
            var auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || auth.Length <= 7)
                return (401, Error("You didn't provide an API key.", "invalid_request_error"));

            JObject chat;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) chat = JObject.Parse(reader.ReadToEnd());
            var last = chat["messages"]?.LastOrDefault(m => (string)m["role"] == "user");
            var content = last?["content"];   // a string, or a list of parts ({"type":"text","text":...})
            var message = content is JArray parts ? string.Concat(parts.Select(p => (string)p["text"])) : (string)content ?? "";
            var match = Regex.Match(message, @"^'(.*)' do Inglês para (.+)$", RegexOptions.Singleline);
            var answer = match.Success ? $"[{match.Groups[2].Value}] {match.Groups[1].Value}" : $"[?] {message}";
            _answered++;
            return (200, JsonConvert.SerializeObject(new
            {
                id = "chatcmpl-" + _answered,
                @object = "chat.completion",
                created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                model = (string)chat["model"] ?? "gpt-3.5-turbo",
                choices = new[] { new { index = 0, message = new { role = "assistant", content = answer }, finish_reason = "stop" } },
                usage = new { prompt_tokens = message.Length, completion_tokens = answer.Length, total_tokens = message.Length + answer.Length },
            }));
        }

        private static string Error(string message, string type) =>
            JsonConvert.SerializeObject(new { error = new { message, type, param = (string)null, code = (string)null } });

        public void Dispose() => _listener.Close();
    }
}
