/*
 * End-to-end tests drive the form viewer pages through a Browser against one EDocumentSite shared
 * by the "EDocumentSite" collection, checking rendered HTML, redirects, PDF and XML output. Each
 * test makes its own Browser, and the one test that needs a second visitor makes a second Browser.
 * Every flow opens a viewer page with Get before its first PostBack and then posts named buttons
 * with field values page by page. PageTitle, Fill and Save factor out steps that several tests
 * repeat, and the Reference pattern is reused wherever a submission reference appears.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The eDocument site's form viewer: fill in, save, resume and submit a form.
    /// </summary>
    [Collection("EDocumentSite")]
    public class ViewerTests
    {
        /// <summary>
        /// Matches eight digits, a dash and five digits, such as 12345678-00042; it is used both
        /// inside a strong tag and on its own.
        /// </summary>
        private const string Reference = "\\d{8}-\\d{5}";
        private readonly EDocumentSite site;

        /// <summary>
        /// xUnit passes in the site instance shared by the collection, so all tests here hit the
        /// same running site.
        /// </summary>
        public ViewerTests(EDocumentSite site)
        {
            this.site = site;
        }

        private static string PageTitle(string html)
        {
            // Captures the text after the element whose id ends in PageTitle1, trimmed, up to the
            // next tag: id="ctl00_PageTitle1">  Om deg </h1> gives "Om deg"; with no match
            // Groups[1].Value is "", so an assertion on it fails rather than throws.
            return Regex.Match(html, "id=\"[^\"]*PageTitle1\">\\s*([^<]*?)\\s*<").Groups[1].Value;
        }

        /// <summary>Fills in Kontaktskjema's two pages, up to its summary, in the master page's form.</summary>
        private static string Fill(Browser b, string page)
        {
            // The form id may carry the ctl00_ prefix, and no tag may come between the form and
            // the aspNetHidden div, so this also checks the page's form layout before filling it
            // in.
            Assert.Matches("<form [^>]*id=\"(ctl00_)?form1\"[^<]*<div class=\"aspNetHidden\">", b.Get(page + "?Template=Kontaktskjema"));
            b.PostBack("Neste", ("Navn", "Ola Nordmann"), ("Telefon", "12345678"));
            return b.PostBack("Oppsummering", ("Melding", "Ring meg"));
        }

        /// <summary>Logs in and saves a Kontaktskjema with the name; gives the instances page.</summary>
        private static string Save(Browser b, string user, string name)
        {
            // Only Navn is posted before saving, so the stored instance is partly filled in.
            EDocumentSiteTests.LogIn(b, user);
            b.Get("Viewer.aspx?Template=Kontaktskjema");
            return b.PostBack("Lagre og avslutt", ("Navn", name));
        }

        [Fact]
        public void AnonymousVisitorFillsInAndSubmitsAFormAndGetsItsPdf()
        {
            using (var b = new Browser(site))
            {
                b.Get("Viewer.aspx?Template=Kontaktskjema");
                // Posting with Navn left empty and a three-digit Telefon keeps the visitor on the
                // first page and shows both validation messages.
                var html = b.PostBack("Neste", ("Telefon", "123"));
                Assert.Equal("Om deg", PageTitle(html));
                Assert.Contains("Obligatorisk felt er ikke fylt ut.", html);
                Assert.Contains("Feltet har feil format.", html);

                html = Fill(b, "Viewer.aspx");
                Assert.Equal("Oppsummering", PageTitle(html));
                Assert.Contains("<dd>Ola Nordmann</dd><dt>Telefon</dt><dd>12345678</dd><dt>Melding</dt><dd>Ring meg</dd>", html);

                html = b.PostBack("Send inn");
                Assert.EndsWith("/ConfirmSubmit.aspx", b.Url.AbsolutePath);
                Assert.Contains("Takk! Skjemaet er sendt inn med referansenummer", html);
                // An empty capture means no reference was shown, which the next assertion rejects.
                var reference = Regex.Match(html, "<strong>(" + Reference + ")</strong>").Groups[1].Value;
                Assert.NotEqual("", reference);

                // The link's href is HTML-encoded in the page, so it is decoded before being
                // requested.
                var pdf = b.Get(WebUtility.HtmlDecode(Regex.Match(html, "href=\"([^\"]*Pdf\\.ashx[^\"]*)\"").Groups[1].Value));
                // PDF text appears as parenthesised literal strings, hence the brackets around the
                // expected values.
                Assert.StartsWith("%PDF", pdf);
                Assert.Contains("(" + reference + ")", pdf);
                Assert.Contains("(Navn: Ola Nordmann)", pdf);
            }
        }

        [Fact]
        public void TemplateWithItsOwnReceiptTextShowsItOnSubmit()
        {
            using (var b = new Browser(site))
            {
                b.Get("Viewer.aspx?Template=Adresseendring");
                b.PostBack("Oppsummering", ("Adresse", "Storgata 1"), ("Postnummer", "0155"));
                var html = b.PostBack("Send inn");
                Assert.Contains("Takk! Vi har mottatt den nye adressen din.", html);
                Assert.Matches("<strong>" + Reference + "</strong>", html);
                Assert.DoesNotContain("Takk! Skjemaet er sendt inn", html);
            }
        }

        [Fact]
        public void LoggedInUserSavesResumesAndSubmitsAForm()
        {
            using (var b = new Browser(site))
            {
                var html = Save(b, "ingrid", "Kari");
                Assert.EndsWith("/Instances.aspx", b.Url.AbsolutePath);
                // The 36-character capture of hex digits and dashes is the GUID form of the saved
                // instance's id.
                var id = Regex.Match(html, "Viewer\\.aspx\\?eDocumentInstanceID=([0-9a-f-]{36})").Groups[1].Value;
                Assert.NotEqual("", id);

                html = b.Get("Viewer.aspx?eDocumentInstanceID=" + id);
                Assert.Contains("value=\"Kari\"", html);
                b.PostBack("Neste", ("Telefon", "87654321"));
                b.PostBack("Oppsummering", ("Melding", "Hei"));
                html = b.PostBack("Send inn");
                Assert.EndsWith("/Instances.aspx", b.Url.AbsolutePath);
                // After submitting, the instance no longer links back to the viewer for resuming;
                // it is reachable only through its Xml.ashx link.
                Assert.DoesNotContain("Viewer.aspx?eDocumentInstanceID=", html);
                Assert.Contains("Xml.ashx?eDocumentInstanceID=" + id, html);
                // Takes the first reference-shaped text anywhere on the instances page.
                var reference = Regex.Match(html, Reference).Value;

                Assert.Contains(reference, b.Get("eDocument/ReferenceImplementation/Workflow/startWorkflow.aspx"));
                var xml = b.Get("eDocument/ReferenceImplementation/ResponseItems/Xml.ashx?eDocumentInstanceID=" + id);
                Assert.Contains("<value name=\"Navn\">Kari</value>", xml);
                Assert.Contains("<value name=\"Melding\">Hei</value>", xml);
                // A fresh Browser without a login gets the not-found message for the same id, so
                // the XML is tied to the owner's session.
                using (var stranger = new Browser(site))
                    Assert.Equal("Failed to get XML: Instance " + id + " not found.", stranger.Get("eDocument/ReferenceImplementation/ResponseItems/Xml.ashx?eDocumentInstanceID=" + id));
            }
        }

        [Fact]
        public void AnonymousSaveAndExitSavesTheFormForTheUserWhoLogsIn()
        {
            using (var b = new Browser(site))
            {
                b.Get("Viewer.aspx?Template=Kontaktskjema");
                // Saving while anonymous sends the visitor to log in, with DelayedSave=true
                // carried in the query.
                b.PostBack("Lagre og avslutt", ("Navn", "Per"));
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
                Assert.Contains("DelayedSave=true", b.Url.Query);
                // Logging in with the login control's field names completes the pending save for
                // that user.
                var html = b.PostBack("Logg inn", ("Login1$UserName", "knut"), ("Login1$Password", "passord"));
                Assert.EndsWith("/Instances.aspx", b.Url.AbsolutePath);
                var id = Regex.Match(html, "eDocumentInstanceID=([0-9a-f-]{36})").Groups[1].Value;
                Assert.Contains("value=\"Per\"", b.Get("Viewer.aspx?eDocumentInstanceID=" + id));
            }
        }

        [Fact]
        public void ResumingWhileAnonymousAsksToLogIn()
        {
            using (var b = new Browser(site))
            {
                // A random GUID is enough, as the redirect to log in comes before any instance
                // must exist.
                b.Get("Viewer.aspx?eDocumentInstanceID=" + Guid.NewGuid());
                Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            }
        }

        [Fact]
        public void AbortGoesBackToTheStartPage()
        {
            using (var b = new Browser(site))
            {
                b.Get("Viewer.aspx?Template=Kontaktskjema");
                b.PostBack("Avbryt");
                Assert.EndsWith("/Default.aspx", b.Url.AbsolutePath);
            }
        }

        [Fact]
        public void UnknownTemplateShowsTheErrorPage()
        {
            using (var b = new Browser(site))
            {
                var html = b.Get("Viewer.aspx?Template=Finnesikke");
                Assert.EndsWith("/Error.aspx", b.Url.AbsolutePath);
                // The template name is echoed HTML-encoded, with &#39; for the quotes.
                Assert.Contains("<p>Template &#39;Finnesikke&#39; not found.</p>", html);
                Assert.Contains("<p>UnknownTemplate</p>", html);
            }
        }

        [Fact]
        public void ChoosingTheOtherCultureShowsThePageInIt()
        {
            using (var b = new Browser(site))
            {
                b.Get("Viewer.aspx?Template=Kontaktskjema");
                // Posting the culture name as the button switches the rendered language.
                var html = b.PostBack("en-GB");
                Assert.Equal("About you", PageTitle(html));
                Assert.Contains("Contact form", html);
            }
        }

        [Fact]
        public void TemplateAboveTheVisitorsSecurityLevelIsRefused()
        {
            using (var b = new Browser(site))
            {
                // Decoding first lets the literal <ikke satt> in the message be matched as plain
                // text.
                var html = WebUtility.HtmlDecode(b.Get("Viewer.aspx?Template=Helseopplysninger"));
                Assert.Contains("Krever høyere sikkerhetsnivå. Du har <ikke satt>, kreves 4", html);
            }
        }

        [Fact]
        public void MobileViewerFillsInAndSubmitsAForm()
        {
            using (var b = new Browser(site))
            {
                // Fill also checks that the mobile page uses the same form markup.
                Assert.Contains("<dd>Ola Nordmann</dd>", Fill(b, "MobileViewer.aspx"));
                var html = b.PostBack("Send inn");
                Assert.EndsWith("/ConfirmSubmit.aspx", b.Url.AbsolutePath);
                Assert.Matches("<strong>" + Reference + "</strong>", html);

                b.Get("MobileViewer.aspx?Template=Adresseendring");
                b.PostBack("Oppsummering", ("Adresse", "Storgata 1"), ("Postnummer", "0155"));
                Assert.Contains("Takk! Vi har mottatt den nye adressen din.", b.PostBack("Send inn"));
            }
        }

        [Fact]
        public void DelOnTheInstancesPageRemovesTheInstance()
        {
            using (var b = new Browser(site))
            {
                // The saved instance must be listed before the delete, so the later absence shows
                // the click removed it.
                Assert.Contains("eDocumentInstanceID=", Save(b, "siri", "Lise"));
                var html = EDocumentSiteTests.Click(b, "gwSaved");
                Assert.DoesNotContain("eDocumentInstanceID=", html);
            }
        }

        [Fact]
        public void ProfileDataHoldsTheUsersInstances()
        {
            using (var b = new Browser(site))
            {
                // Saving as a new user gives profile data with exactly this instance to look for
                // in the JSON.
                Save(b, "nils", "Nils");
                b.Get("Default.aspx");
                var json = EDocumentSiteTests.Click(b, "lnkProfileData");
                Assert.Contains("\"TemplateName\":\"Kontaktskjema\"", json);
                Assert.Contains("\"Navn\":\"Nils\"", json);
            }
        }
    }
}
