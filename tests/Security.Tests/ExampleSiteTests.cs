/*
 * Runs the example site once per collection and uses it the way a visitor would. Dummy screens are
 * driven by posting the page back with a button chosen by its caption. Buypass screens are driven
 * by following links from the Buypass page with extra query parameters. Each outcome needs a fresh
 * GET before the next postback, because PostBack resends whatever page was read last.
 */
using Xunit;

namespace Security.Tests
{
    /// <summary>One site for every test class of the collection: two servers of one folder would
    /// share Mono's compiled pages.</summary>
    [CollectionDefinition("ExampleSite")]
    public sealed class ExampleSiteCollection : ICollectionFixture<ExampleSite> { }

    public sealed class ExampleSite : Site
    {
        /// <summary>
        /// The folder is relative to the root that holds serve.sh.
        /// </summary>
        public ExampleSite() : base("galneLin.SecurityServer/example") { }
    }

    /// <summary>
    /// The library's example page with the Dummy and Buypass screens, as a visitor uses them.
    /// </summary>
    [Collection("ExampleSite")]
    public class ExampleSiteTests
    {
        private readonly ExampleSite site;

        public ExampleSiteTests(ExampleSite site)
        {
            this.site = site;
        }

        [Fact]
        public void DummyAuthenticateGivesTheTypedFirstName()
        {
            using (var browser = new Browser(site))
            {
                // The GET loads the form whose hidden fields PostBack sends back.
                browser.Get("Default.aspx?provider=Dummy");
                // "_firstname" is resolved by FieldName to the full input name that ends with it.
                var html = browser.PostBack("Autentiser", ("_firstname", "Kari"));
                Assert.Contains("PkiOperationResult.IsSuccess = [True]", html);
                Assert.Contains("AuthenticatedUser.Firstname = [Kari]", html);
            }
        }

        [Fact]
        public void DummyAuthenticateAbortAndError()
        {
            using (var browser = new Browser(site))
            {
                browser.Get("Default.aspx?provider=Dummy");
                // After this postback, Html holds the result page, so the form is fetched again
                // before trying "Feil".
                Assert.Contains("PkiOperationResult.IsUserAborted = [True]", browser.PostBack("Avbryt"));
                browser.Get("Default.aspx?provider=Dummy");
                Assert.Contains("Error: Ooops", browser.PostBack("Feil"));
            }
        }

        [Fact]
        public void DummySignAndAbort()
        {
            using (var browser = new Browser(site))
            {
                browser.Get("Default.aspx?provider=Dummy&op=sign&text=hei");
                var html = browser.PostBack("Signer");
                Assert.Contains("PkiOperationResult.IsSuccess = [True]", html);
                // The signed XML is expected HTML-encoded on the result page.
                Assert.Contains("SignResult.SdoXml = [&lt;xml/&gt;]", html);
                browser.Get("Default.aspx?provider=Dummy&op=sign&text=hei");
                Assert.Contains("PkiOperationResult.IsUserAborted = [True]", browser.PostBack("Avbryt"));
            }
        }

        [Fact]
        public void BuypassAuthenticateWithPki()
        {
            using (var browser = new Browser(site))
            {
                // The first name, last name, id and bptech parameters are appended to the page's
                // own link.
                var html = browser.Get(BuypassLink(browser, "bpok") + "&bpid=12345678901&bpfirst=Ola&bplast=Nordmann&bptech=2");
                Assert.Contains("PkiOperationResult.IsSuccess = [True]", html);
                Assert.Contains("AuthenticatedUser.Firstname = [Ola] AuthenticatedUser.Lastname = [Nordmann] AuthenticatedUser.SocialSecurityNumber = [12345678901]", html);
                Assert.Contains("CommonName = [Ola Nordmann] Serial = [266DC053A8163E67]", html);
            }
        }

        [Fact]
        public void BuypassAuthenticateWithBidFails()
        {
            using (var browser = new Browser(site))
            {
                // Only bptech differs from the PKI test, and it is expected to turn success into
                // failure with code 1001.
                var html = browser.Get(BuypassLink(browser, "bpok") + "&bpid=12345678901&bpfirst=Ola&bplast=Nordmann&bptech=1");
                Assert.Contains("PkiOperationResult.IsSuccess = [False]", html);
                Assert.Contains("PkiOperationResult.DetailedResultCode = [1001]", html);
                Assert.Contains("Authenticated with BID (uaktiverte Norsk Tipping kort).", html);
            }
        }

        [Fact]
        public void BuypassFailedLinkMeansNoSmartCardContact()
        {
            using (var browser = new Browser(site))
            {
                var html = browser.Get(BuypassLink(browser, "bpfailed"));
                Assert.Contains("FailedToEstablishSmartCardContact = [True]", html);
            }
        }

        /// <summary>
        /// Opens the Buypass page and returns the stand-in applet's link with the given id.
        /// </summary>
        private static string BuypassLink(Browser browser, string id)
        {
            var html = browser.Get("Default.aspx?provider=Buypass");
            // Expects the id attribute to be followed directly by href; if nothing matches, href
            // is empty and the next assertion fails.
            var href = System.Text.RegularExpressions.Regex.Match(html, "id=\"" + id + "\" href=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("bp=", href);
            // The href is decoded so that &amp; becomes & before the link is requested.
            return System.Net.WebUtility.HtmlDecode(href);
        }

        [Fact]
        public void BuypassSignIsRefused()
        {
            using (var browser = new Browser(site))
            {
                // Signing is expected to be refused on the first page, with no postback needed.
                Assert.Contains("Buypass sign not yet supported.", browser.Get("Default.aspx?provider=Buypass&op=sign&text=hei"));
            }
        }
    }
}
