// Stand-in for Buypass's COM client COMIRILib: the client setup and its parameters. Instead of
// the card reader applet, getSetup returns plain HTML (no <form>, it sits inside the page's own
// form) where the tester types the card holder: person id, first and last name, technology
// (PKI = 2, BID = 1). "Fortsett" (id bpok) goes to STARTUP_OK_URL with
// &bpid=..&bpfirst=..&bplast=..&bptech=.. appended (URL-encoded); without JS, take the href of
// #bpok and append the same parameters. "Avbryt" (id bpfailed) goes to STARTUP_FAILED_URL.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace COMIRILib
{
    public interface IRISetupParam
    {
        void addParam(string name, string value);
        void setSession(IRISessionCollection session);
    }

    public class IRISetupParamClass : IRISetupParam
    {
        internal readonly Dictionary<string, string> Params = new Dictionary<string, string>();
        internal IRISessionCollection Session;

        public void addParam(string name, string value) { Params[name] = value; }
        public void setSession(IRISessionCollection session) { Session = session; }

        internal string Get(string name)
        {
            string value;
            return Params.TryGetValue(name, out value) ? HttpUtility.HtmlAttributeEncode(value) : null;
        }
    }

    public interface IRIClientSetup
    {
        bool getStatus();
        int getErrorCode();
        string getErrorMessage();
        string getSetup(string action, IRISetupParam setupParam);
    }

    internal class ClientSetup : IRIClientSetup
    {
        private readonly string version;
        private readonly bool status;

        internal ClientSetup(string version, bool status)
        {
            this.version = version;
            this.status = status;
        }

        public bool getStatus() { return status; }
        public int getErrorCode() { return status ? 0 : 5; }
        public string getErrorMessage() { return status ? null : "No client for version " + version; }

        public string getSetup(string action, IRISetupParam setupParam)
        {
            var p = (IRISetupParamClass)setupParam;
            if (action != "IPSIDENTITYCLIENT")
                throw new ArgumentException("Unsupported client action " + action);
            if (p.Session == null || p.Session.getVersion() != version)
                throw new InvalidOperationException("No session for client version " + version);

            var html = new StringBuilder();
            html.AppendFormat("<div id=\"bpapplet\" style=\"width:{0}px;height:{1}px\">", p.Get("WIDTH"), p.Get("HEIGHT"));
            html.Append("Fødselsnummer <input type=\"text\" id=\"bpid\"/><br/>");
            html.Append("Fornavn <input type=\"text\" id=\"bpfirst\"/><br/>");
            html.Append("Etternavn <input type=\"text\" id=\"bplast\"/><br/>");
            html.Append("Teknologi <select id=\"bptech\"><option value=\"2\">PKI</option><option value=\"1\">BID</option></select><br/>");
            if (p.Get("STARTUP_OK_URL") != null)
                html.AppendFormat("<a id=\"bpok\" href=\"{0}\" target=\"{1}\" onclick=\"var v=function(i){{return encodeURIComponent(document.getElementById(i).value)}};"
                    + "window.location.href=this.href+'&amp;bpid='+v('bpid')+'&amp;bpfirst='+v('bpfirst')+'&amp;bplast='+v('bplast')+'&amp;bptech='+v('bptech');return false;\">Fortsett</a> ",
                    p.Get("STARTUP_OK_URL"), p.Get("STARTUP_OK_TARGET"));
            if (p.Get("STARTUP_FAILED_URL") != null)
                html.AppendFormat("<a id=\"bpfailed\" href=\"{0}\" target=\"{1}\">Avbryt</a>", p.Get("STARTUP_FAILED_URL"), p.Get("STARTUP_FAILED_TARGET"));
            return html.Append("</div>").ToString();
        }
    }
}
