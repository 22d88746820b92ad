// Stand-in for UnityEngine.Networking (UnityWebRequest, DownloadHandler, asset bundle requests) and WWWForm: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        internal byte[] data;

        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal AssetBundle assetBundle;

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>The bundle server is not rebuilt: the request answers the registered bundle
        /// named by the uri's last path segment, without HTTP.</summary>
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>Stand-in hook: "host:port" of a request -> "host:port" it is sent to; filled from
        /// env WEB_HOSTS ("scores.example:8080=127.0.0.1:5055;other=...").</summary>
        public static readonly Dictionary<string, string> hostMap =
            (Environment.GetEnvironmentVariable("WEB_HOSTS") ?? string.Empty)
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .ToDictionary(pair => pair.Split('=')[0], pair => pair.Split('=')[1]);

        readonly string url;
        readonly string method;
        byte[] form;

        public DownloadHandler downloadHandler { get; internal set; }
        long responseCode;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        internal UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST") { form = formData.data };
        }

        /// <summary>The answer is awaited here: frames run faster than real time, and a wait in the
        /// background let a run or test move on (or end) before it came, where a player's next frame
        /// has it. The coroutine waiting on the operation resumes at its next poll.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (downloadHandler is DownloadHandlerAssetBundle bundleHandler)
            {
                bundleHandler.assetBundle = AssetBundle.Find(Path.GetFileName(url.Split('?')[0]));
                Answer(bundleHandler.assetBundle == null ? 404 : 200, null);
            }
            else if (url.StartsWith("data:"))
                Answer(200, Convert.FromBase64String(url.Substring(url.IndexOf(",") + 1)));
            else
                Fetch();
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        void Fetch()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
            if (form != null)
                request.Content = new ByteArrayContent(form) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
            try
            {
                var response = client.Send(request);
                Answer((int)response.StatusCode, response.Content.ReadAsByteArrayAsync().Result);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.GetBaseException().Message;
            }
        }

        void Answer(int code, byte[] body)
        {
            responseCode = code;
            downloadHandler.data = body;
            if (code >= 400)
                error = "HTTP/1.1 " + code + " " + (System.Net.HttpStatusCode)code;
        }

        static string MapHost(string url)
        {
            var uri = new Uri(url);
            if (!hostMap.TryGetValue(uri.Authority, out string mapped))
                return url;
            return uri.Scheme + "://" + mapped + uri.PathAndQuery;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>The fields url-encoded.</summary>
        internal byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }
}
