/*
 * Drives the BankID flow of the example site over HTTP. A test opens Default.aspx once to get the
 * detector page, then opens it again with javaversion and os to get the client markup, whose
 * data-url names the handler. It then posts client messages to that handler: initAuth or initSign,
 * followed by verifyAuth, verifySign or handleError. Finally it follows the nexturl the handler
 * returns and reads the result page. One Browser carries the session cookie through these steps,
 * so the order matters; a browser that skipped the page opening gets a server error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// BankID on the example page: the tester plays the detector applet (javaversion, os) and the
    /// client, posting its messages in the stand-in encoding to the BankID server handler.
    /// </summary>
    [Collection("ExampleSite")]
    public class BankIDTests
    {
        /// <summary>
        /// Newline-separated key=value lines sent as encData to the verify operations; the names,
        /// social number, bank name and date of birth asserted on the result pages come from these
        /// lines.
        /// </summary>
        private const string Person = "clientIp=127.0.0.1\ncommonname=Ola Per Nordmann\ndateofbirth=19800101\nsocialno=01018012345\nbankname=DNB\n"
            + "issuername=CN=BankID DNB\nsubjectname=CN=Ola Per Nordmann\nvalidfromdate=2024-01-01\nvalidtodate=2030-01-01\nversionnumber=3\n"
            + "serialnumber=1234\nkeyalgorithm=RSA\nkeysize=2048\noriginator=9980:DNB\npolicyoid=2.16.578.1.16.1.12.1.1\nsigningcertificate=C1234\nkeyusage=nonRepudiation";
        /// <summary>
        /// The one ExampleSite that xUnit shares across every class of the "ExampleSite"
        /// collection.
        /// </summary>
        private readonly ExampleSite site;

        public BankIDTests(ExampleSite site)
        {
            this.site = site;
        }

        /// <summary>Opens the page, then again as the detector applet returns: the client applet's markup.</summary>
        private static string OpenClient(Browser browser, string query)
        {
            // The first request must yield the detector page; the second carries javaversion and
            // os as the detector would, in the same browser, and yields the client markup.
            Assert.Contains("no.bbs.detector.Detector", browser.Get("Default.aspx?" + query));
            return browser.Get("Default.aspx?" + query + "&javaversion=1.8&os=Linux");
        }

        /// <summary>The handler's url from the tag's data-url.</summary>
        private static string DataUrl(string html)
        {
            // A failed match gives an empty string here, which makes the Uri constructor in
            // HandlerPath throw.
            return Regex.Match(html, "data-url=\"([^\"]*)\"").Groups[1].Value;
        }

        private static string HandlerPath(Browser browser)
        {
            // Reads browser.Html, the last page loaded through Get, which is the client markup;
            // Raw posts leave Html untouched, so several handler posts reuse it. Only the path is
            // kept because data-url takes its host from the request.
            return new Uri(DataUrl(browser.Html)).AbsolutePath;
        }

        /// <summary>Posts one client message to the handler path on the site's own port.</summary>
        private HttpResponseMessage Client(Browser browser, string operation, string data, params (string, string)[] extra)
        {
            return Client(browser, HandlerPath(browser), operation, data, extra);
        }

        /// <summary>
        /// The explicit path lets a browser without the session post to a handler path that another
        /// browser found.
        /// </summary>
        private HttpResponseMessage Client(Browser browser, string path, string operation, string data, params (string, string)[] extra)
        {
            var fields = new[] { ("operation", operation), ("encKey", "k1"), ("encData", data), ("encAuth", data.Length.ToString()) }.Concat(extra)
                .Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2));
            // Sent through Raw, so the cookies are included but Html and Url stay as they were.
            return browser.Raw(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(site.BaseUrl), path)) { Content = new FormUrlEncodedContent(fields) });
        }

        private static string NextUrl(HttpResponseMessage response)
        {
            // The status is checked first, so a failing handler shows up as a status mismatch
            // rather than as an empty url.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Takes the rest of the line after "nexturl=", because . stops at a newline; the
            // result is empty when the key is absent.
            return Regex.Match(response.Content.ReadAsStringAsync().Result, "nexturl=(.*)").Groups[1].Value;
        }

        [Fact]
        public void Authenticate()
        {
            using (var browser = new Browser(site))
            {
                // No op parameter is given, so the client is expected to be set up for
                // authentication.
                Assert.Contains("data-action=\"auth\"", OpenClient(browser, "provider=BankID"));
                Assert.NotNull(browser.Cookies.GetCookies(browser.Url)["___sswcsbacssid"]);
                // The initAuth reply is expected to ask the client to add the social number.
                Assert.Contains("addsocialno=Y", Client(browser, "initAuth", "clientIp=127.0.0.1").Content.ReadAsStringAsync().Result);
                // The nexturl page is read in the same browser, so it sees the session that the
                // handler filled in.
                var html = browser.Get(NextUrl(Client(browser, "verifyAuth", Person)));
                Assert.Contains("Authenticated BankID", html);
                Assert.Contains("PkiOperationResult.IsSuccess = [True]", html);
                // For authentication the common name is expected to split: every word before the
                // last becomes the first name and the last word becomes the last name.
                Assert.Contains("AuthenticatedUser.Firstname = [Ola Per] AuthenticatedUser.Lastname = [Nordmann] AuthenticatedUser.SocialSecurityNumber = [01018012345]", html);
                Assert.Contains("BankID.BankName = [DNB]", html);
                Assert.Contains("BankID.DateOfBirth = [19800101]", html);
            }
        }

        [Fact]
        public void Sign()
        {
            using (var browser = new Browser(site))
            {
                // The + in the query decodes to a space, so the text to sign is "Jeg godtar" and
                // the description is "avtale".
                var html = OpenClient(browser, "provider=BankID&op=sign&text=Jeg+godtar&desc=avtale");
                Assert.Contains("Signing BankID: avtale", html);
                Assert.Contains("data-action=\"sign\"", html);
                // The initSign reply is expected to carry the text as Base64 of its UTF-8 bytes
                // after data=.
                Assert.Contains("data=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Jeg godtar")), Client(browser, "initSign", "clientIp=127.0.0.1").Content.ReadAsStringAsync().Result);
                html = browser.Get(NextUrl(Client(browser, "verifySign", Person)));
                Assert.Contains("Signed BankID", html);
                Assert.Contains("PkiOperationResult.IsSuccess = [True]", html);
                // Unlike Authenticate, signing is expected to put the whole common name in
                // Firstname.
                Assert.Contains("AuthenticatedUser.Firstname = [Ola Per Nordmann]", html);
                // The signed document's XML appears HTML-encoded, with the text, the type
                // text/plain (no mime parameter was given) and the description taken from desc.
                Assert.Contains("&lt;Data&gt;Jeg godtar&lt;/Data&gt;&lt;DataType&gt;text/plain&lt;/DataType&gt;&lt;DataDescription&gt;avtale&lt;/DataDescription&gt;", html);
                Assert.Contains("commonname=galneLin Example Merchant", html);
            }
        }

        [Fact]
        public void HandlerUrlHasEachRequestsHostAndPort()
        {
            using (var browser = new Browser(site))
            using (var other = new Browser(site))
            {
                Assert.Equal(site.BaseUrl + "BankIDServer.ashx", DataUrl(OpenClient(browser, "provider=BankID")));
                // The port stays the same but the host name changes, so a matching data-url shows
                // that the url follows the request's Host header.
                var host = "localhost:" + new Uri(site.BaseUrl).Port;
                string html = null;
                // Repeats the two steps of OpenClient in the second browser; after the loop, html
                // holds the second response, which is the client markup.
                foreach (var query in new[] { "", "&javaversion=1.8&os=Linux" })
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, site.BaseUrl + "Default.aspx?provider=BankID" + query);
                    request.Headers.Host = host;
                    html = other.Raw(request).Content.ReadAsStringAsync().Result;
                }
                Assert.Equal("http://" + host + "/BankIDServer.ashx", DataUrl(html));
            }
        }

        [Fact]
        public void UserAbortGivesIsUserAborted()
        {
            using (var browser = new Browser(site))
            {
                OpenClient(browser, "provider=BankID");
                // Empty data gives an encAuth of "0"; errCode is sent as an extra field.
                var html = browser.Get(NextUrl(Client(browser, "handleError", "", ("errCode", "9001"))));
                // The code is expected back unchanged as DetailedResultCode and to count as a user
                // abort, not a success.
                Assert.Contains("PkiOperationResult.DetailedResultCode = [9001]", html);
                Assert.Contains("PkiOperationResult.IsUserAborted = [True]", html);
                Assert.Contains("PkiOperationResult.IsSuccess = [False]", html);
            }
        }

        [Fact]
        public void WrongKeyStorePasswordGivesError2046()
        {
            using (var browser = new Browser(site))
            {
                // The config parameter picks a configuration with a wrong key store password; the
                // error is expected already on the first page.
                Assert.Contains("Error: BID_OpenSession: 2046 - The supplied password for the BID file is incorrect", browser.Get("Default.aspx?provider=BankID&config=SecurityServerWrongPassword"));
            }
        }

        [Fact]
        public void EmptyRequiredGetTagFieldGivesError()
        {
            using (var browser = new Browser(site))
            {
                // This first request is needed so that the next one is treated as the detector's
                // return.
                browser.Get("Default.aspx?provider=BankID");
                // javaversion is present but empty, and that alone should be refused.
                var html = browser.Get("Default.aspx?provider=BankID&javaversion=&os=Linux");
                Assert.Contains("Error: GetTagRequest.JavaVersion cannot be null or empty.", html);
                // When the tag request fails, no client markup may be rendered.
                Assert.DoesNotContain("BankIDClient", html);
            }
        }

        [Fact]
        public void ResultAskedForWithoutSidFails()
        {
            using (var browser = new Browser(site))
            {
                // Only browser gets the session; stranger posts with an empty cookie container.
                OpenClient(browser, "provider=BankID");
                using (var stranger = new Browser(site))
                {
                    var response = Client(stranger, HandlerPath(browser), "verifyAuth", Person);
                    // The handler is expected to fail with 500 and a body that names the missing
                    // sid.
                    Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                    Assert.Contains("sid", response.Content.ReadAsStringAsync().Result);
                }
            }
        }

        [Fact]
        public void BidXmlWithoutXslGivesError()
        {
            using (var browser = new Browser(site))
            {
                // A mime of text/BIDXML needs an XslFilePath, and this page gives none.
                var html = OpenClient(browser, "provider=BankID&op=sign&text=x&mime=text/BIDXML");
                Assert.Contains("Error: You must specify XslFilePath when mimeType is text/BIDXML.", html);
            }
        }
    }
}
