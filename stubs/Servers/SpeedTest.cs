// Stands in for the speed-test server: a fixed 10 MiB download and an upload that reports its size.
using System.Net;
using System.Text;

namespace Servers
{
    static class SpeedTest
    {
        const int DownloadSize = 10 * 1024 * 1024;

        public static void Download(HttpListenerContext ctx)
        {
            var response = ctx.Response;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = DownloadSize;
            var chunk = new byte[64 * 1024];
            for (int sent = 0; sent < DownloadSize; sent += chunk.Length)
                response.OutputStream.Write(chunk);
            response.Close();
        }

        public static void Upload(HttpListenerContext ctx)
        {
            long length = 0;
            var buffer = new byte[64 * 1024];
            int read;
            while ((read = ctx.Request.InputStream.Read(buffer)) > 0) length += read;
            StandInServer.Send(ctx.Response, 200, "text/plain", Encoding.UTF8.GetBytes(length.ToString()));
        }
    }
}
