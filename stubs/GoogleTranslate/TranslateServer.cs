// Stand-in for Google's translate endpoint (translate.googleapis.com/translate_a/single?client=gtx), reached by
// IntlInstance when Intl.googleUrl points here: a LoopbackServer (127.0.0.1, a free port) answering a GET in Google's
// nested-array shape. Its "translation" of the text `q` into the language `tl` is "[<tl>] <q>".
using System.Net;
using Newtonsoft.Json;

namespace GoogleTranslate
{
    public sealed class TranslateServer : OpenAIServer.LoopbackServer
    {
        /// <summary>The value for Intl.googleUrl.</summary>
        public string Url => "http://127.0.0.1:" + Port;

        protected override (int code, string body) Answer(HttpListenerRequest request)
        {
            var (q, tl) = (request.QueryString["q"], request.QueryString["tl"]);
            if (!request.Url.AbsolutePath.EndsWith("/translate_a/single") || q == null || tl == null) return (400, "[]");
            return (200, $"[[[{JsonConvert.ToString($"[{tl}] {q}")},{JsonConvert.ToString(q)},null,null,10]],null,\"en\"]");
        }
    }
}
