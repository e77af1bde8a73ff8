// Stand-in for UnityEngine web access: UnityEngine.Networking.UnityWebRequest and WWW. No network here: remote URLs answer with an error; file:// URLs are read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    internal static class Fetcher
    {
        public const string NoNetwork = "Cannot resolve destination host";

        public static bool TryRead(string url, out byte[] data, out string error)
        {
            data = null;
            error = null;
            if (string.IsNullOrEmpty(url)) { error = "Malformed URL"; return false; }
            string path = null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { path = new Uri(url).LocalPath; }
                catch (Exception) { path = url.Substring(7); }
            }
            else if (!url.Contains("://")) path = url;
            if (path == null) { error = NoNetwork; return false; }
            try { data = File.ReadAllBytes(path); return true; }
            catch (Exception) { error = "Cannot connect to destination host"; return false; }
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;

        public byte[] data { get { return bytes; } }

        public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }

        public bool isDone { get; internal set; }

        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get { return bytes == null ? null : new Texture2D(); } }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var h = www.downloadHandler as DownloadHandlerTexture;
            return h != null ? h.texture : null;
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";
        public const string kHttpVerbHEAD = "HEAD";

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        public string url;
        public string method = kHttpVerbGET;
        public int timeout;
        public bool chunkedTransfer;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return downloadHandler != null && downloadHandler.bytes != null ? (ulong)downloadHandler.bytes.Length : 0UL; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData != null ? formData.data : new byte[0]));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")));
        }

        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }

        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s); }

        public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s); }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public string GetRequestHeader(string name) { string v; return requestHeaders.TryGetValue(name, out v) ? v : null; }

        public string GetResponseHeader(string name) { return null; }

        public Dictionary<string, string> GetResponseHeaders() { return isDone && error == null ? new Dictionary<string, string>() : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.Post(() => { Finish(); op.Complete(); });
            return op;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        void Finish()
        {
            byte[] data = null;
            string err = null;
            if (method == kHttpVerbGET && Fetcher.TryRead(url, out data, out err))
            {
                if (downloadHandler != null) { downloadHandler.bytes = data; downloadHandler.isDone = true; }
                responseCode = 200;
                result = Result.Success;
            }
            else
            {
                if (method != kHttpVerbGET) err = Fetcher.NoNetwork;
                error = err;
                responseCode = 0;
                result = Result.ConnectionError;
            }
            isDone = true;
        }

        public void Abort()
        {
            if (isDone) return;
            error = "Request aborted";
            result = Result.ConnectionError;
            isDone = true;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0])); }

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string requestUrl;
        bool done;
        byte[] result;
        string failure;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null) { }

        public WWW(string url, byte[] postData)
        {
            requestUrl = url;
            bool post = postData != null;
            Engine.Post(() =>
            {
                byte[] data = null;
                string err = null;
                if (!post && UnityEngine.Networking.Fetcher.TryRead(url, out data, out err)) result = data;
                else failure = post ? UnityEngine.Networking.Fetcher.NoNetwork : err;
                done = true;
            });
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s); }

        public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s); }

        public override bool keepWaiting { get { return !done; } }

        public string url { get { return requestUrl; } }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return failure; } }
        public byte[] bytes { get { return result ?? new byte[0]; } }
        public string text { get { return result == null ? "" : Encoding.UTF8.GetString(result); } }
        public int bytesDownloaded { get { return result == null ? 0 : result.Length; } }
        public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
        public Texture2D texture { get { return new Texture2D(); } }

        public void Dispose() { }
    }
}
