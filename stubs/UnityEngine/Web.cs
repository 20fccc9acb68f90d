// Stand-in for the 3D engine (not the engine itself): web requests made with a real HTTP client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    /// <summary>
    /// A GET of the URL, or a POST of the form's fields. When EngineHost.WebUrl is set it takes the place of the
    /// URL's scheme and host. A coroutine that yields it waits until the answer is in; reading a result waits too.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        string body = "", failure;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form) { request = Fetch(url, form); }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                if (!string.IsNullOrEmpty(EngineHost.WebUrl)) url = EngineHost.WebUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
                using var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                body = await response.Content.ReadAsStringAsync();
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex) { failure = ex.Message; }
        }

        internal bool isDone => request.IsCompleted;

        public string text { get { request.Wait(); return body; } }

        /// <summary>Null on success; the reason when the connection failed or the server answered with an error status.</summary>
        public string error { get { request.Wait(); return failure; } }

        public Dictionary<string, string> responseHeaders { get { request.Wait(); return headers; } }
    }
}
