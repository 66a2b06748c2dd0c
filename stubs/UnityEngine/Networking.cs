// Stand-in for Unity's web requests (UnityWebRequest, WWW, WWWForm): real HTTP with HttpClient. The
// setting GAME_SERVER (e.g. http://127.0.0.1:5080) receives every request's path and query instead of
// the host in the URL; without it a request fails as a network error. A request sent in one frame has
// its answer by the coroutines of that frame or the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each request runs as a thread-pool task and waits in a lock-guarded list until WaitPending,
    /// on the main thread, blocks on each task in turn and passes its Response to the callback.
    /// That callback is what fills in a UnityWebRequest or WWW, so their isDone stays false until
    /// WaitPending has run.
    /// </summary>
    internal sealed class Response
    {
        public long code;
        public byte[] data = new byte[0];
        public string error;
        public bool networkError;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
    }

    internal static class WebRequests
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<(Task<Response> task, Action<Response> done)> sPending = new List<(Task<Response>, Action<Response>)>();

        static Uri Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server)) return null;
            var u = new Uri(url);
            return new Uri(server.TrimEnd('/') + u.PathAndQuery);
        }

        public static void Send(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers, int timeoutSeconds, Action<Response> done)
        {
            Task<Response> task = Task.Run(async () =>
            {
                var r = new Response();
                Uri target;
                try { target = Redirect(url); }
                catch (UriFormatException) { target = null; }
                if (target == null)
                {
                    r.networkError = true;
                    r.error = "Cannot resolve destination host";
                    return r;
                }
                try
                {
                    // A timeout of zero or less becomes 30 seconds here, whereas Unity treats 0 as
                    // no timeout at all.
                    using (var msg = new HttpRequestMessage(new HttpMethod(method), target))
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 30)))
                    {
                        if (body != null)
                        {
                            msg.Content = new ByteArrayContent(body);
                            if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                        foreach (var h in headers)
                            if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                                msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using (var resp = await sClient.SendAsync(msg, cts.Token))
                        {
                            r.code = (long)resp.StatusCode;
                            r.data = await resp.Content.ReadAsByteArrayAsync();
                            foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.headers[h.Key] = string.Join(",", h.Value);
                            if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException) { r.networkError = true; r.error = "Request timeout"; }
                catch (HttpRequestException e) { r.networkError = true; r.error = "Cannot connect to destination host: " + e.Message; }
                return r;
            });
            lock (sPending) sPending.Add((task, done));
        }

        /// <summary>Waits for the answers of the requests sent so far and hands them on (main thread).</summary>
        internal static void WaitPending()
        {
            (Task<Response> task, Action<Response> done)[] batch;
            lock (sPending) { batch = sPending.ToArray(); sPending.Clear(); }
            foreach (var p in batch)
            {
                Response r;
                // Each answer is waited for at most 40 seconds, so a longer timeout set on the
                // request is cut short here, unlike in Unity.
                try { r = p.task.Wait(TimeSpan.FromSeconds(40)) ? p.task.Result : new Response { networkError = true, error = "Request timeout" }; }
                catch (AggregateException e) { r = new Response { networkError = true, error = e.InnerException?.Message }; }
                p.done(r);
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] mData = new byte[0];
        public byte[] data { get { return mData; } }
        public string text { get { return Encoding.UTF8.GetString(mData); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(mData); return t; } }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] mData;
        public byte[] data { get { return mData; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { mData = data; } }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        Response mResponse;
        UnityWebRequestAsyncOperation mOp;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Stored but never read, unlike Unity, where it switches uploads to chunked transfer.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool isDone { get { return mResponse != null; } }
        public bool isNetworkError { get { return mResponse != null && mResponse.networkError; } }
        public bool isHttpError { get { return mResponse != null && !mResponse.networkError && mResponse.code >= 400; } }
        public long responseCode { get { return mResponse == null || mResponse.networkError ? 0 : mResponse.code; } }
        public string error { get { return mResponse?.error; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the answer is in, whereas Unity reports the fractions in
        /// between as data arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1 : 0; } }
        public float uploadProgress { get { return isDone ? 1 : 0; } }
        public ulong downloadedBytes { get { return (ulong)(mResponse?.data.Length ?? 0); } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWForm.Escape(postData))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public void SetRequestHeader(string name, string value) { mHeaders[name] = value; }
        public string GetRequestHeader(string name) { return mHeaders.TryGetValue(name, out var v) ? v : null; }
        public string GetResponseHeader(string name) { return mResponse != null && mResponse.headers.TryGetValue(name, out var v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return mResponse?.headers; }

        /// <summary>
        /// Calling this a second time sends the request again, whereas Unity throws an
        /// InvalidOperationException for a request that was already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            mOp = new UnityWebRequestAsyncOperation { webRequest = this };
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            WebRequests.Send(method, url, uploadHandler?.mData, uploadHandler?.contentType, mHeaders, timeout, r =>
            {
                mResponse = r;
                downloadHandler.mData = r.data;
                downloadHandler.isDone = true;
                mOp.Complete();
            });
            return mOp;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        /// <summary>
        /// Does nothing: the request still runs and its answer still arrives, whereas Unity stops
        /// it and reports it as aborted.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }

        public static string EscapeURL(string s) { return WWWForm.Escape(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> mFields = new List<(string, byte[], string, string)>();
        readonly string mBoundary = "----standin" + Guid.NewGuid().ToString("N").Substring(0, 16);

        internal static string Escape(string s) { return WebUtility.UrlEncode(s ?? ""); }

        public void AddField(string fieldName, string value) { mFields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, string value, Encoding e) { mFields.Add((fieldName, e.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            mFields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        bool Multipart { get { return mFields.Any(f => f.file != null); } }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + mBoundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(f => Escape(f.name) + "=" + Escape(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in mFields)
                {
                    W("--" + mBoundary + "\r\n");
                    if (f.file == null) W("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else W("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + mBoundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The older web request; a yield instruction that waits until the answer is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        Response mResponse;

        public WWW(string url) { this.url = url; Start("GET", null, null, new Dictionary<string, string>()); }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Start("POST", form.data, form.headers["Content-Type"], new Dictionary<string, string>());
        }
        public WWW(string url, byte[] postData) { this.url = url; Start("POST", postData, "application/x-www-form-urlencoded", new Dictionary<string, string>()); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; Start(postData == null ? "GET" : "POST", postData, null, headers); }

        void Start(string method, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            WebRequests.Send(method, url, body, contentType, headers, 0, r => mResponse = r);
        }

        public string url { get; private set; }
        public bool isDone { get { return mResponse != null; } }
        public override bool keepWaiting { get { return mResponse == null; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return mResponse == null ? null : mResponse.networkError || mResponse.code >= 400 ? mResponse.error : null; } }
        public byte[] bytes { get { return mResponse?.data ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public Dictionary<string, string> responseHeaders { get { return mResponse?.headers ?? new Dictionary<string, string>(); } }
        /// <summary>The picture from the answer; when it is no image, an 8×8 stand-in texture.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) t.Resize(8, 8);
                return t;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
        public static string EscapeURL(string s) { return WWWForm.Escape(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    // ---------------- Android bridge ----------------

    /// <summary>
    /// Calls on a Java class go to the stand-in class of the same full name (stubs/Android), found by
    /// reflection: static methods and fields for AndroidJavaClass, instance members for objects.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type mType;
        internal readonly object mInstance;

        internal AndroidJavaObject(Type type, object instance) { mType = type; mInstance = instance; }
        public AndroidJavaObject(string className, params object[] args)
        {
            mType = AndroidTypes.Find(className);
            mInstance = Activator.CreateInstance(mType, Unwrap(args));
        }

        static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject j ? j.mInstance ?? j : a).ToArray(); }

        object Invoke(string method, bool isStatic, object[] args)
        {
            var flags = System.Reflection.BindingFlags.Public | (isStatic ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance);
            // The method is chosen by name and argument count alone, taking the first match in
            // reflection order, whereas Unity builds a JNI signature from the argument types and
            // so tells apart overloads of equal length.
            var m = mType.GetMethods(flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            // Unity throws AndroidJavaException for a missing Java method; this stub throws
            // MissingMethodException instead.
            if (m == null) throw new MissingMethodException("stand-in " + mType.FullName + " has no method " + method + "/" + args.Length);
            try { return m.Invoke(isStatic ? null : mInstance, Unwrap(args)); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
        }
        static T Wrap<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return r == null ? default(T) : (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r.GetType(), r));
            return r == null ? default(T) : (T)Convert.ChangeType(r, typeof(T));
        }
        object GetField(string field, bool isStatic)
        {
            var flags = System.Reflection.BindingFlags.Public | (isStatic ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance);
            var f = mType.GetField(field, flags);
            if (f != null) return f.GetValue(isStatic ? null : mInstance);
            var p = mType.GetProperty(field, flags);
            if (p != null) return p.GetValue(isStatic ? null : mInstance);
            throw new MissingFieldException("stand-in " + mType.FullName + " has no field " + field);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, true, args)); }
        public T Get<T>(string fieldName) { return Wrap<T>(GetField(fieldName, false)); }
        public T GetStatic<T>(string fieldName) { return Wrap<T>(GetField(fieldName, true)); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(AndroidTypes.Find(className), null) { }
    }

    internal static class AndroidTypes
    {
        public static Type Find(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(className);
                if (t != null) return t;
            }
            try
            {
                var t = System.Reflection.Assembly.Load("Android").GetType(className);
                if (t != null) return t;
            }
            catch (IOException) { }
            // This stub throws a plain Exception, whereas Unity reports an unknown class with
            // AndroidJavaException.
            throw new Exception("java.lang.ClassNotFoundException: " + className);
        }
    }
}
