/*
 * Contract for result models that carry a settable return timestamp.
 */
using System;

namespace galneLin.SecurityServer.Web.Services.Model
{
    public interface IResult
    {
        DateTime ResultReturnedOn { get; set; }
    }
}
