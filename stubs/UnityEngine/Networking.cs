// Stand-in for UnityEngine web access: WWW. No network here: remote URLs answer with an error; file:// URLs are read.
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
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string requestUrl;
        bool done;
        byte[] result;
        string failure;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, byte[] postData)
        {
            requestUrl = url;
            bool post = postData != null;
            Engine.Post(() =>
            {
                byte[] data = null;
                string err = null;
                // Any request with post data fails with the no-host error and no path is read;
                // Unity's WWW sends it as a POST.
                if (!post && UnityEngine.Networking.Fetcher.TryRead(url, out data, out err)) result = data;
                else failure = post ? UnityEngine.Networking.Fetcher.NoNetwork : err;
                done = true;
            });
        }

        /// <summary>
        /// version is ignored and nothing is cached, unlike Unity.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public override bool keepWaiting { get { return !done; } }
        public string error { get { return failure; } }
        public string text { get { return result == null ? "" : Encoding.UTF8.GetString(result); } }

        public void Dispose() { }
    }
}
