// Stand-in for the Unity engine's web and bundle loading (UnityEngine, UnityEngine.Networking):
// WWW and UnityWebRequest really read file:// addresses and http(s):// addresses on this machine
// (127.0.0.1, localhost); any other host answers as a machine that is offline. Asset bundles are
// the downloaded files; Caching keeps them under persistentDataPath by version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Fetches an address in the background.</summary>
    static class Fetcher
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public class Result { public byte[] data; public string error; public long code; }

        public static Task<Result> Get(string url)
        {
            return Task.Run(() =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                        return File.Exists(uri.LocalPath) ? new Result { data = File.ReadAllBytes(uri.LocalPath), code = 200 } : new Result { error = "Cannot open file " + uri.LocalPath, code = 404 };
                    if (!uri.IsLoopback) return new Result { error = "Cannot resolve destination host" };
                    HttpResponseMessage resp = client.GetAsync(uri).GetAwaiter().GetResult();
                    byte[] body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    return new Result { data = body, code = (long)resp.StatusCode, error = resp.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase };
                }
                catch (Exception e)
                {
                    return new Result { error = e.Message };
                }
            });
        }

        /// <summary>A local answer takes less than a frame: it counts from the frame after the send,
        /// which waits for it if it is still on its way.</summary>
        public static bool Done(Task<Result> task, int sentFrame)
        {
            if (Time.frameCount <= sentFrame) return false;
            task.Wait();
            return true;
        }
    }

    /// <summary>A download of an address; yield it to wait for the end.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<Fetcher.Result> task;
        public readonly string url;
        readonly int sentFrame = Time.frameCount;
        public WWW(string url) { this.url = url; task = Fetcher.Get(url); }
        public bool isDone { get { return Fetcher.Done(task, sentFrame); } }
        /// <summary>
        /// Progress is only 0 until the answer is counted and then 1, whereas Unity's WWW reports
        /// the fraction received while the download runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? task.Result.error : null; } }
        public byte[] bytes { get { return isDone && task.Result.error == null ? task.Result.data : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
    }

    /// <summary>A 128-bit version hash.</summary>
    public struct Hash128
    {
        readonly string value;
        Hash128(string value) { this.value = value; }
        public bool isValid { get { return value != null; } }
        public static Hash128 Compute(string data)
        {
            byte[] h = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128(Convert.ToHexString(h).ToLowerInvariant());
        }
        public override string ToString() { return value ?? "00000000000000000000000000000000"; }
    }

    /// <summary>Downloaded bundles kept by name and version under persistentDataPath/bundle-cache.</summary>
    public static class Caching
    {
        public static bool ready { get { return true; } }
        internal static string Dir(string url) { return Path.Combine(Application.persistentDataPath, "bundle-cache", Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).LocalPath : url)); }
        internal static string FileFor(string url, Hash128 hash) { return Path.Combine(Dir(url), hash.ToString()); }
        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(FileFor(url, hash)); }
        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            string dir = Dir(assetBundleName);
            if (!Directory.Exists(dir)) return true;
            foreach (string f in Directory.GetFiles(dir)) if (Path.GetFileName(f) != hash.ToString()) File.Delete(f);
            return true;
        }
        public static bool ClearCache()
        {
            string dir = Path.Combine(Application.persistentDataPath, "bundle-cache");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return true;
        }
    }

    /// <summary>A loaded bundle: its name and bytes.</summary>
    public class AssetBundle : Object
    {
        public byte[] data;
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loaded.ToArray(); }
        internal static AssetBundle Load(string name, byte[] data)
        {
            foreach (AssetBundle b in loaded)
                if (b.name == name) { Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            AssetBundle bundle = new AssetBundle { name = name, data = data };
            loaded.Add(bundle);
            return bundle;
        }
        /// <summary>
        /// The argument is ignored here: the bundle only leaves the loaded list and is marked
        /// destroyed, whereas in Unity true also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); destroyed = true; }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in loaded.ToArray()) b.Unload(unloadAllObjects); }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Receives a response body.</summary>
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Receives a bundle.</summary>
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle; } }
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || www.error != null) return null;
            if (h.bundle == null && h.bytes != null) h.bundle = AssetBundle.Load(Path.GetFileNameWithoutExtension(new Uri(www.url).LocalPath), h.bytes);
            return h.bundle;
        }
    }

    /// <summary>The running send of a request.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public UnityWebRequest webRequest { get { return request; } }
        public override bool isDone { get { return request.isDone; } }
        public override float progress { get { return request.downloadProgress; } }
    }

    /// <summary>A GET of an address (file:// or this machine's http(s)://).</summary>
    public class UnityWebRequest : IDisposable
    {
        public string url;
        /// <summary>
        /// The method is never read: SendWebRequest always does a GET, unlike Unity, which sends
        /// the verb set here.
        /// </summary>
        public string method = "GET";
        public DownloadHandler downloadHandler = new DownloadHandler();
        /// <summary>
        /// This stub never reads the timeout, so every fetch uses the fixed ten-second limit of the
        /// shared HttpClient, whereas Unity aborts the request after this many seconds when the
        /// value is not zero.
        /// </summary>
        public int timeout;
        internal Hash128? version;
        Task<Fetcher.Result> task;
        int sentFrame;
        bool finished;

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (version.HasValue && Caching.IsVersionCached(url, version.Value))
                task = Task.FromResult(new Fetcher.Result { data = File.ReadAllBytes(Caching.FileFor(url, version.Value)), code = 200 });
            else task = Fetcher.Get(url);
            sentFrame = Time.frameCount;
            return new UnityWebRequestAsyncOperation { request = this };
        }

        public bool isDone
        {
            get
            {
                if (task == null || !Fetcher.Done(task, sentFrame)) return false;
                if (!finished)
                {
                    finished = true;
                    Fetcher.Result r = task.Result;
                    if (r.error == null)
                    {
                        downloadHandler.bytes = r.data;
                        if (version.HasValue && !Caching.IsVersionCached(url, version.Value))
                        {
                            Directory.CreateDirectory(Caching.Dir(url));
                            File.WriteAllBytes(Caching.FileFor(url, version.Value), r.data);
                        }
                    }
                }
                return true;
            }
        }
        public string error { get { return isDone ? task.Result.error : null; } }
        public bool isNetworkError { get { return isDone && task.Result.error != null && task.Result.code == 0; } }
        public bool isHttpError { get { return isDone && task.Result.code >= 400; } }
        public long responseCode { get { return isDone ? task.Result.code : 0; } }
        public float downloadProgress { get { return task == null ? -1f : isDone && task.Result.data != null ? 1f : 0f; } }
        public ulong downloadedBytes { get { return isDone && task.Result.data != null ? (ulong)task.Result.data.Length : 0; } }
        public ulong uploadedBytes { get { return 0; } }
        /// <summary>
        /// Abort does nothing in this stub, unlike Unity, where it stops the request and finishes
        /// it with an error.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }

    /// <summary>Requests that fetch an asset bundle, kept in the cache by version when one is given.</summary>
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAssetBundle() }; }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash) { return GetAssetBundle(uri, hash, 0); }
        /// <summary>
        /// The crc is ignored here, whereas Unity checks a nonzero crc against the downloaded
        /// bundle and fails the load on a mismatch.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return new UnityWebRequest { url = uri, version = hash, downloadHandler = new DownloadHandlerAssetBundle() }; }
    }
}
