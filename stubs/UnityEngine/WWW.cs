// Plain stand-in for Unity's engine: WWW, a real HTTP GET that never leaves this machine. GAME_WWW_BASE (a loopback address,
// e.g. http://127.0.0.1:8080) replaces the url's scheme, host and port; without it the request fails at once with "no network".
// Redirects are not followed and no proxy is used, so the request stays on this machine.
// Simulated frames run faster than real time, so a coroutine that yields the request resumes once it has really ended.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(10)
        };
        volatile bool done;
        readonly Task request;

        public string error { get; private set; }

        public WWW(string url)
        {
            var baseUrl = Environment.GetEnvironmentVariable("GAME_WWW_BASE");
            if (string.IsNullOrEmpty(baseUrl) || !Uri.TryCreate(baseUrl, UriKind.Absolute, out var b) || !b.IsLoopback
                || !Uri.TryCreate(url, UriKind.Absolute, out var u))
            {
                error = "no network";
                done = true;
                return;
            }
            request = Task.Run(() => Get(baseUrl.TrimEnd('/') + u.PathAndQuery));
        }

        async Task Get(string target)
        {
            try
            {
                using var response = await client.GetAsync(target);
                if (!response.IsSuccessStatusCode) error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) { error = e.Message; }
            done = true;
        }

        /// <summary>Blocks until the request has ended (the client's timeout bounds it); true then.</summary>
        internal bool WaitDone()
        {
            request?.Wait();
            return done;
        }
    }
}
