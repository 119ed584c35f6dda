/*
 * Streams an instance's XML inline, named after its reference number. It first requires
 * GetInstance with the caller's user name to succeed for that id. The XML call itself takes no
 * user, so it only runs after that check passes. Either failure writes a plain text message
 * instead of XML.
 */
using System;
using System.Web;
using System.Web.SessionState;
using eDocument.Core.Services;

namespace eDocument.ReferenceImplementation.ResponseItems
{
    public class Xml : IHttpHandler, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // A missing or malformed eDocumentInstanceID makes the Guid constructor throw.
            var instanceId = new Guid(context.Request.QueryString["eDocumentInstanceID"]);
            // Only the user's own instance:
            var owned = CoreServicgalneLin.Create().GetInstance(instanceId, context.User.Identity.Name);
            if (!owned.IsSuccess)
            {
                context.Response.Write(string.Format("Failed to get XML: {0}", owned.Message));
                return;
            }
            // A second CoreService is created here, and it uses the same session configuration
            // section as the check above.
            var resp = CoreServicgalneLin.Create().GetInstanceXml(instanceId, Guid.Empty);

            if (resp.IsSuccess)
            {
                context.Response.Clear();
                context.Response.Buffer = true;
                context.Response.ContentType = "text/xml";
                context.Response.AddHeader("content-disposition", string.Format("inline; filename={0}.xml", resp.ReferenceNumber));
                context.Response.Write(resp.Xml);
                context.Response.End();
            }
            else
            {
                context.Response.Write(string.Format("Failed to get XML: {0}", resp.Message));
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
