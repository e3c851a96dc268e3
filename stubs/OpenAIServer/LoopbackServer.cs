// The base of the stand-in web services (OpenAIServer.ChatServer, GoogleTranslate.TranslateServer): an HttpListener on
// 127.0.0.1 at a free port that answers each request with the status and JSON body its Answer computes.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace OpenAIServer
{
    public abstract class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public int Port { get; }

        protected LoopbackServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        protected abstract (int code, string body) Answer(HttpListenerRequest request);

        /// <summary>The body of a 500 answer when Answer throws.</summary>
        protected virtual string Failure(string message) => JsonConvert.SerializeObject(new { error = new { message } });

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
                catch (Exception e) { (code, body) = (500, Failure(e.Message)); }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
