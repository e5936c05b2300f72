// Stand-in for the Unity engine: WWW and WWWForm over a real HttpClient (UNITY_WWW_HOST=host:port redirects every request).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }
    }

    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Every request fails after 10 seconds, leaving the timeout message in error; Unity's WWW
        /// sets no such limit.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private volatile bool done;

        public WWW(string url)
        {
            _ = Send(url, null);
        }

        public WWW(string url, WWWForm form)
        {
            _ = Send(url, form ?? new WWWForm());
        }

        public bool isDone => done;
        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }

        public override bool keepWaiting => !done;

        private static string Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
            return string.IsNullOrEmpty(host) ? url : "http://" + host + new Uri(url).PathAndQuery;
        }

        private async Task Send(string url, WWWForm form)
        {
            try
            {
                using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
                if (form != null)
                {
                    request.Content = new FormUrlEncodedContent(form.fields);
                }

                using var response = await Client.SendAsync(request).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                done = true;
            }
        }
    }
}
