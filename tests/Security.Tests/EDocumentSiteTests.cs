/*
 * Runs the eDocument reference site once per collection and checks its pages through Browser. It
 * covers template listings by configuration and category, login and logout, the profile links, the
 * PDF and XML handlers, the error page and the server's log. Session state lives in each Browser's
 * cookies, so every test starts its own Browser. LogIn and Click are internal so other classes in
 * the assembly can reuse them, and Count reads the template count label.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>One site for every test class of the collection: two servers of one folder would
    /// share Mono's compiled pages.</summary>
    [CollectionDefinition("EDocumentSite")]
    public sealed class EDocumentSiteCollection : ICollectionFixture<EDocumentSite> { }

    /// <summary>
    /// The folder is relative to the root that holds serve.sh; Site starts it on a free loopback
    /// port.
    /// </summary>
    public sealed class EDocumentSite : Site
    {
        public EDocumentSite() : base("eDocument/src") { }
    }

    /// <summary>
    /// The eDocument reference site's pages that list and manage templates and instances.
    /// </summary>
    [Collection("EDocumentSite")]
    public class EDocumentSiteTests
    {
        /// <summary>
        /// The id of the category that the categories page is expected to show as Privatperson; its
        /// links are picked out by this id.
        /// </summary>
        private const string Privatperson = "aeff4c5a-3adf-4855-a3c0-38c4d6d49140";
        /// <summary>
        /// The single site that xUnit shares across the "EDocumentSite" collection.
        /// </summary>
        private readonly EDocumentSite site;

        public EDocumentSiteTests(EDocumentSite site)
        {
            this.site = site;
        }

        private static int Count(string html)
        {
            // If the label is missing, the group is empty and int.Parse throws FormatException.
            return int.Parse(Regex.Match(html, "id=\"_lblTemplateCount\">(\\d+)<").Groups[1].Value);
        }

        internal static void LogIn(Browser b, string user)
        {
            // The GET comes first so that PostBack has the login form's hidden fields and url.
            b.Get("LogIn.aspx");
            // "passord" is the password the site accepts; the login test shows that "x" is
            // refused.
            b.PostBack("Logg inn", ("Login1$UserName", user), ("Login1$Password", "passord"));
        }

        /// <summary>Follows a javascript:__doPostBack link whose target holds the id.</summary>
        internal static string Click(Browser b, string id)
        {
            // The target sits between HTML-encoded quotes (&#39;), and [^&] stops at the first &,
            // so the target is the text around the id up to the closing quote.
            var target = Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*" + Regex.Escape(id) + "[^&]*)&#39;").Groups[1].Value;
            // An empty target means no postback link with that id was found.
            Assert.NotEqual("", target);
            // Posts the page back with only __EVENTTARGET and no button, as the link's script
            // would.
            return b.PostBack(null, ("__EVENTTARGET", target));
        }

        [Fact]
        public void StartPageListsBothConfigurationsAndTheChosenOneSwitchesTheTemplates()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("Default.aspx");
                Assert.Contains("<option selected=\"selected\" value=\"eDocumentPrivat\">", html);
                Assert.Contains("value=\"eDocumentBedrift\"", html);
                // Imitates the dropdown's automatic postback: __EVENTTARGET names the control and
                // the second field carries its new value.
                b.PostBack(null, ("__EVENTTARGET", "ddlSelectConfiguration"), ("ddlSelectConfiguration", "eDocumentBedrift"));
                // The chosen configuration is expected to stay for later requests of the same
                // browser.
                html = b.Get("Templates.aspx");
                Assert.Contains("Firmaopplysninger", html);
                Assert.DoesNotContain("Helseopplysninger", html);
                // The other configuration lists 2 templates, against 3 for the default one.
                Assert.Equal(2, Count(html));
            }
        }

        [Fact]
        public void TemplatesPageListsTheTemplatesWithTheirCount()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("Templates.aspx");
                Assert.Contains("Viewer.aspx?Template=Kontaktskjema", html);
                Assert.Contains("Viewer.aspx?Template=Adresseendring", html);
                Assert.Contains("Viewer.aspx?Template=Helseopplysninger", html);
                Assert.Equal(3, Count(html));
            }
        }

        [Fact]
        public void CategoriesPageLinksToTheTemplatesInAndNotInEachCategory()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("eDocument/ReferenceImplementation/AvailableTemplates.aspx");
                Assert.Contains("Privatperson", html);
                // The category is expected to have two links: the first lists the templates in it,
                // the second those not in it.
                var links = Regex.Matches(html, "href=\"([^\"]*CategoryID=" + Privatperson + "[^\"]*)\"");
                Assert.Equal(2, links.Count);

                html = b.Get("eDocument/ReferenceImplementation/" + links[0].Groups[1].Value);
                Assert.Contains("Kontaktskjema", html);
                Assert.Contains("Adresseendring", html);
                // Two templates in the category plus one outside it add up to the 3 on the
                // Templates page.
                Assert.Equal(2, Count(html));

                // Only the second href is decoded, so any &amp; in it becomes & before the
                // request.
                html = b.Get("eDocument/ReferenceImplementation/" + System.Net.WebUtility.HtmlDecode(links[1].Groups[1].Value));
                Assert.Contains("Helseopplysninger", html);
                Assert.Equal(1, Count(html));
            }
        }

        [Fact]
        public void UnknownCategoryShowsTheCoreFailure()
        {
            using (var b = new Browser(site))
            {
                var id = Guid.NewGuid();
                var html = b.Get("Templates.aspx?CategoryID=" + id);
                // The response body is expected to begin with the core's message and error code.
                Assert.StartsWith("MSG=Category " + id + " not found., ERR=UnknownCategory", html);
            }
        }

        [Fact]
        public void ApplicationLogShowsTheStartAndAnUnhandledExceptionInTheStartCommandsOutput()
        {
            using (var b = new Browser(site))
            {
                // Raw is used so the 500 status can be read; "nonsense" is not a Guid.
                var response = b.Raw(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, site.BaseUrl + "Templates.aspx?CategoryID=nonsense"));
                Assert.Equal(500, (int)response.StatusCode);
                // The server writes its log to the start command's output, which Site collects
                // asynchronously, so this polls every 100 ms for up to 10 seconds.
                var deadline = DateTime.Now.AddSeconds(10);
                while (!site.Output.Contains("Global - Unhandled exception: ") && DateTime.Now < deadline) System.Threading.Thread.Sleep(100);
                Assert.Contains("Global - Application started", site.Output);
                Assert.Matches("Global - Unhandled exception: .*FormatException", site.Output);
            }
        }

        [Fact]
        public void LogInReturnsToTheInstancesPageWithTheUsersTwoEmptyLists()
        {
            using (var b = new Browser(site))
            {
                // An anonymous visit is redirected, and Browser follows the redirect, so Url
                // becomes the login page.
                b.Get("Instances.aspx");
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
                // A wrong password keeps the visitor on the login page with the form still shown.
                var html = b.PostBack("Logg inn", ("Login1$UserName", "kari"), ("Login1$Password", "x"));
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
                Assert.Contains("Login1$UserName", html);
                // The right password is expected to return to the page first asked for.
                html = b.PostBack("Logg inn", ("Login1$UserName", "kari"), ("Login1$Password", "passord"));
                Assert.EndsWith("/Instances.aspx", b.Url.AbsolutePath);
                Assert.Contains("Lagrede skjema", html);
                Assert.Contains("Innsendte skjema", html);
                // Each of the two empty lists is expected to show "Ingen.".
                Assert.Equal(2, Regex.Matches(html, "Ingen\\.").Count);
            }
        }

        [Fact]
        public void WorkflowPageShowsItsList()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("eDocument/ReferenceImplementation/Workflow/startWorkflow.aspx");
                Assert.Contains("id=\"grid\"", html);
            }
        }

        [Fact]
        public void ProfileDataDownloadsTheUsersDataAsJson()
        {
            using (var b = new Browser(site))
            {
                LogIn(b, "per");
                b.Get("Default.aspx");
                // Click returns the response body, and this user's profile data is expected to be
                // an empty JSON array.
                Assert.Equal("[]", Click(b, "lnkProfileData"));
            }
        }

        [Fact]
        public void DeleteProfileGoesToLogIn()
        {
            using (var b = new Browser(site))
            {
                LogIn(b, "ola");
                b.Get("Default.aspx");
                Click(b, "lnkDeleteProfile");
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            }
        }

        [Fact]
        public void LogOutEndsTheLogIn()
        {
            using (var b = new Browser(site))
            {
                LogIn(b, "anne");
                var html = b.Get("Default.aspx");
                Assert.Contains("Du er logget inn som", html);
                // The logout link's postback target contains this id.
                html = Click(b, "LoginStatus1$ctl");
                Assert.DoesNotContain("Du er logget inn som", html);
                // After logout, the protected page redirects to login again.
                b.Get("Instances.aspx");
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            }
        }

        [Fact]
        public void PdfForAnAnonymousVisitorWithoutModelSaysSo()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("eDocument/ReferenceImplementation/ResponseItems/Pdf.ashx?eDocumentInstanceID=" + Guid.NewGuid());
                // Without a login and with no model in the session, the handler is expected to
                // answer with this plain text.
                Assert.Equal("No model in session for instance.", html);
            }
        }

        [Fact]
        public void PdfOfAnUnknownInstanceForAUserShowsTheCoreFailure()
        {
            using (var b = new Browser(site))
            {
                LogIn(b, "lise");
                var id = Guid.NewGuid();
                var html = b.Get("eDocument/ReferenceImplementation/ResponseItems/Pdf.ashx?eDocumentInstanceID=" + id);
                // Once logged in, the handler is expected to ask the core and report that the
                // instance is unknown.
                Assert.Equal("Failed to get PDF: Instance " + id + " not found.", html);
            }
        }

        [Fact]
        public void XmlOfAnUnknownInstanceShowsTheCoreFailure()
        {
            using (var b = new Browser(site))
            {
                var id = Guid.NewGuid();
                var html = b.Get("eDocument/ReferenceImplementation/ResponseItems/Xml.ashx?eDocumentInstanceID=" + id);
                // The XML handler is expected to reach the core without a login.
                Assert.Equal("Failed to get XML: Instance " + id + " not found.", html);
            }
        }

        [Fact]
        public void ErrorPageShowsMessageAndCode()
        {
            using (var b = new Browser(site))
            {
                // %20 decodes to a space, and both msg and err are expected to appear in their own
                // paragraphs.
                var html = b.Get("Error.aspx?msg=Ukjent%20skjema&err=UnknownTemplate");
                Assert.Contains("<p>Ukjent skjema</p>", html);
                Assert.Contains("<p>UnknownTemplate</p>", html);
            }
        }
    }
}
