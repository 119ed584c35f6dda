/*
 * Streams an instance's PDF inline, named after its reference number. A signed-in caller is passed
 * to the core by user name. An anonymous caller must have the serialized model that the viewer
 * pages store in session as model_<instance id> after submitting, and that model goes to the core
 * instead of a name. Read-only session access is enough because the handler never writes session.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using eDocument.Core.Services;

namespace eDocument.ReferenceImplementation.ResponseItems
{
    public class Pdf : IHttpHandler, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // A missing or malformed eDocumentInstanceID makes the Guid constructor throw before
            // any output is written.
            var instanceId = new Guid(context.Request.QueryString["eDocumentInstanceID"]);

            string sessionModel = null;
            string username = null;
            if (!string.IsNullOrEmpty(context.User.Identity.Name))
                username = context.User.Identity.Name;
            else
            {
                // In the session we should have stored the serialized model for the instance we want this pdf to represent:
                sessionModel = context.Session["model_" + instanceId] as string;
                // Without a stored model, the anonymous caller gets a plain text message and no
                // PDF.
                if (string.IsNullOrEmpty(sessionModel))
                {
                    context.Response.Write("No model in session for instance.");
                    return;
                }
            }

            var resp = CoreServicgalneLin.Create().GetInstancePdf(instanceId, username, null, Guid.Empty, sessionModel);

            if (resp.IsSuccess)
            {
                context.Response.Clear();
                context.Response.Buffer = true;
                context.Response.ContentType = "application/pdf";
                context.Response.AddHeader("content-disposition", string.Format("inline; filename={0}.pdf", resp.ReferenceNumber));
                context.Response.BinaryWrite(resp.PdfBinary);
                // Response.End stops the request right after the bytes, so nothing more is
                // appended.
                context.Response.End();
            }
            else
            {
                context.Response.Write(string.Format("Failed to get PDF: {0}", resp.Message));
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
