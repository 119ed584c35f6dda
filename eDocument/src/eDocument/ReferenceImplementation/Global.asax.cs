/*
 * Application lifecycle hooks. At start it logs, allows TLS 1.0, 1.1 and 1.2 for outgoing
 * ServicePointManager connections, and sets WebForm.AlwaysPublish. It logs each unhandled request
 * error and the application end. The session and request hooks are empty.
 */
using eDocument.Viewer;
using System;
using System.Net;
using System.Web;

namespace eDocument.ReferenceImplementation
{
    public class Global : System.Web.HttpApplication
    {
        private static Common.Logging.ILog log = Common.Logging.LogManager.GetLogger("Global");

        protected void Application_Start(object sender, EventArgs e)
        {
            log.Info("Application started");

            // The OR-combined flags replace the previous protocol setting for the whole process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                    | SecurityProtocolType.Tls11
                                                    | SecurityProtocolType.Tls12;

            WebForm.AlwaysPublish = true;
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // HttpContext.Current.Error holds the exception that ended the request, and
            // concatenation logs its ToString text.
            log.Error("Unhandled exception: " + HttpContext.Current.Error);
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {
            log.Info("Application ended");
        }
    }
}
