// Stand-in for Unity's engine WWW/WWWForm: real HTTP GET and form POST; a yield instruction until done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data = new byte[0];
        string err;
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, (HttpContent)null) { }
        public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields)) { }
        WWW(string url, HttpContent body)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var resp = body == null ? await client.GetAsync(url) : await client.PostAsync(url, body);
                    data = await resp.Content.ReadAsByteArrayAsync();
                    // Only resp.Headers are copied, not content headers such as Content-Type,
                    // which HttpClient keeps on resp.Content.Headers; Unity's WWW lists those too.
                    foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
                finally { done = true; }
            });
        }

        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string error => done ? err : null;
        public string text => done ? Encoding.UTF8.GetString(data) : "";
        public byte[] bytes => done ? data : new byte[0];
        public void Dispose() { }
    }
}
