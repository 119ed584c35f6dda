using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace Security.Tests
{
    /// <summary>
    /// Starts one site with the README's start command (bash serve.sh FOLDER PORT) on a free
    /// loopback port, and stops everything it started when disposed.
    /// </summary>
    public abstract class Site : IDisposable
    {
        public static readonly string Root = FindRoot();
        private readonly Process process;
        private readonly System.Text.StringBuilder output = new System.Text.StringBuilder();
        public string BaseUrl { get; }

        /// <summary>What the start command has printed so far.</summary>
        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        protected Site(string folder)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            var info = new ProcessStartInfo("setsid", $"bash serve.sh {folder} {port}")
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The first request compiles the site, which takes a while under Mono.
            var deadline = DateTime.Now.AddSeconds(120);
            using (var client = new Browser(this))
            {
                while (true)
                {
                    try
                    {
                        var r = client.Raw(new HttpRequestMessage(HttpMethod.Get, BaseUrl + "serve-probe.aspx"));
                        if ((int)r.StatusCode != 502) return;
                    }
                    catch (HttpRequestException) { }
                    catch (System.Threading.Tasks.TaskCanceledException) { }
                    if (DateTime.Now > deadline || process.HasExited)
                        throw new Exception("The site " + folder + " did not start.");
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            using (var kill = Process.Start("kill", "-TERM -- -" + process.Id)) kill.WaitForExit();
            process.WaitForExit(10000);
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "serve.sh"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>
    /// A visitor: keeps cookies, sends a User-Agent, follows redirects, and posts a page back
    /// with its hidden fields.
    /// </summary>
    public sealed class Browser : IDisposable
    {
        private readonly Site site;
        private readonly HttpClient client;
        public CookieContainer Cookies { get; } = new CookieContainer();
        /// <summary>The last page's html and url.</summary>
        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public Browser(Site site)
        {
            this.site = site;
            client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(120) };
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64) Security.Tests");
        }

        public HttpResponseMessage Raw(HttpRequestMessage request)
        {
            return client.SendAsync(request).GetAwaiter().GetResult();
        }

        public string Get(string path)
        {
            return Read(Raw(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(site.BaseUrl), path))));
        }

        public string Post(string path, IEnumerable<KeyValuePair<string, string>> fields)
        {
            return Read(Raw(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(site.BaseUrl), path)) { Content = new FormUrlEncodedContent(fields) }));
        }

        /// <summary>
        /// Posts the last page back to its own url with its hidden fields, the given fields, and
        /// the button whose value (text) is given.
        /// </summary>
        public string PostBack(string button, params (string name, string value)[] fields)
        {
            var form = Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>")
                .Cast<Match>()
                .Select(m => (Attr(m.Value, "name"), WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "")))
                .Where(f => f.Item1 != null)
                .ToDictionary(f => f.Item1, f => f.Item2);
            foreach (var f in fields) form[FieldName(f.name)] = f.value;
            if (button != null)
            {
                var input = Regex.Match(Html, "<input[^>]*value=\"" + Regex.Escape(button) + "\"[^>]*>").Value;
                form[Attr(input, "name")] = button;
            }
            return Post(Url.PathAndQuery, form);
        }

        /// <summary>
        /// The full name of the input whose name ends with the given id, or the name itself.
        /// </summary>
        public string FieldName(string id)
        {
            var m = Regex.Match(Html, "name=\"([^\"]*" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        private static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private string Read(HttpResponseMessage response)
        {
            Url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            return Html;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
