// Stand-in for Unity's engine API: web requests, run for real through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        internal static int InFlight;

        readonly string url, method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        internal volatile float uploaded, downloaded;

        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public int timeout;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => done;
        public float downloadProgress => done ? 1 : downloaded;
        public float uploadProgress => done ? 1 : uploaded;

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Interlocked.Increment(ref InFlight);
            if (timeout > 0) cancel.CancelAfter(timeout * 1000);
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    byte[] bytes = File.ReadAllBytes(uri.LocalPath);
                    if (downloadHandler != null) downloadHandler.data = bytes;
                    result = Result.Success;
                    return;
                }
                var message = new HttpRequestMessage(new HttpMethod(method), Map(uri));
                if (uploadHandler != null) message.Content = new UploadContent(this, uploadHandler.data);
                foreach (var h in headers)
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                responseCode = (long)response.StatusCode;
                long? total = response.Content.Headers.ContentLength;
                using var body = await response.Content.ReadAsStreamAsync(cancel.Token);
                var received = new MemoryStream();
                var chunk = new byte[65536];
                int n;
                while ((n = await body.ReadAsync(chunk, cancel.Token)) > 0)
                {
                    received.Write(chunk, 0, n);
                    if (total > 0) downloaded = (float)received.Length / total.Value;
                }
                if (downloadHandler != null) downloadHandler.data = received.ToArray();
                if (response.IsSuccessStatusCode) result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref InFlight);
            }
        }

        static Uri Map(Uri uri)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = entry.Split('=', 2);
                if (pair[0].Equals(uri.Host, StringComparison.OrdinalIgnoreCase)) return new Uri(pair[1].TrimEnd('/') + uri.PathAndQuery);
            }
            return uri;
        }

        public void Dispose() => cancel.Cancel();

        sealed class UploadContent : HttpContent
        {
            readonly UnityWebRequest owner;
            readonly byte[] data;

            public UploadContent(UnityWebRequest owner, byte[] data)
            {
                this.owner = owner;
                this.data = data;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (int sent = 0; sent < data.Length;)
                {
                    int n = Math.Min(65536, data.Length - sent);
                    await stream.WriteAsync(data, sent, n);
                    sent += n;
                    owner.uploaded = (float)sent / data.Length;
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = data.Length;
                return true;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => this.request = request;
        public override bool isDone => request.isDone;
    }

    public abstract class UploadHandler
    {
        internal readonly byte[] data;
        protected UploadHandler(byte[] data) => this.data = data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data) { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// Ignores both arguments. Unity's handler uses the audio type to decode the download,
        /// while GetContent here hands the raw downloaded bytes to AudioClip.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType type) { }
        public static AudioClip GetContent(UnityWebRequest www) => new AudioClip(www.downloadHandler.data);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
