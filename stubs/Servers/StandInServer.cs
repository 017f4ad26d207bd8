// Stands in for the outside servers the game scripts call: one HTTP listener routing to each stand-in.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
    public sealed class StandInServer : IDisposable
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly HttpListener listener = new HttpListener();
        readonly Licence licence = new Licence();

        public StandInServer(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; } // the listener was stopped
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var request = ctx.Request;
            try
            {
                switch (request.HttpMethod + " " + request.Url.AbsolutePath)
                {
                    case "POST /business/activate.php":
                    case "POST /business/login.php":
                    case "POST /business/lm.php":
                        licence.Handle(ctx);
                        break;
                    case "GET /speedtest.php" when request.QueryString["download"] == "1":
                        SpeedTest.Download(ctx);
                        break;
                    case "POST /speedtest.php" when request.QueryString["upload"] == "1":
                        SpeedTest.Upload(ctx);
                        break;
                    case "POST /v1/chat/completions":
                        Chat.Handle(ctx);
                        break;
                    case "POST /run/predict":
                        Speech.Handle(ctx);
                        break;
                    default:
                        Json(ctx.Response, 404, new { error = "not found" });
                        break;
                }
            }
            catch (Exception e)
            {
                try { Json(ctx.Response, 500, new { error = e.Message }); }
                catch (Exception) { ctx.Response.Abort(); }
            }
        }

        internal static string ReadBody(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        internal static void Json(HttpListenerResponse response, int status, object body) =>
          Send(response, status, "application/json", JsonSerializer.SerializeToUtf8Bytes(body, JsonOptions));

        internal static void Send(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes);
            response.Close();
        }
    }
}
