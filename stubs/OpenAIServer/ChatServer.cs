// Stand-in for OpenAI's chat completions service (api.openai.com/v1/chat/completions), reached by the OpenAI_API
// client when its ApiUrlFormat points here: a LoopbackServer (127.0.0.1, a free port) that answers a POST with a
// bearer token in OpenAI's JSON shape. Its "translation" is computed from the last user message: for
// "'<text>' do Inglês para <language>" it answers "[<language>] <text>", otherwise "[?] <message>".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OpenAIServer
{
    public sealed class ChatServer : LoopbackServer
    {
        /// <summary>The value for OpenAIAPI.ApiUrlFormat ("{0}" the API version, "{1}" the endpoint).</summary>
        public string UrlFormat => $"http://127.0.0.1:{Port}/{{0}}/{{1}}";

        private int _answered;

        protected override (int code, string body) Answer(HttpListenerRequest request)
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

        protected override string Failure(string message) => Error(message, "server_error");

        private static string Error(string message, string type) =>
            JsonConvert.SerializeObject(new { error = new { message, type, param = (string)null, code = (string)null } });
    }
}
