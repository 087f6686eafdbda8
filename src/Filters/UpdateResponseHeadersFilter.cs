/*
 * Adds headers to a response after its action has run. A 200 response receives the controller's
 * CurrentResponseHeaders, and any other status receives X_STATUS and WWW-Authenticate. A null
 * context, response or header collection is logged at debug level and leaves the response
 * untouched, and a null or empty header dictionary is logged as a warning.
 */
using System.Globalization;
using System.Net;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Obravel.API.Base.Filters
{
    public class UpdateResponseHeadersFilter : BaseCustomFilter
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // The base hook runs first, before any of the checks below.
            base.OnActionExecuted(actionExecutedContext);
            if (actionExecutedContext == null)
            {
                Logger.Debug("Action executed context is null");
                return;
            }
            if (actionExecutedContext.Response == null)
            {
                Logger.Debug("Action executed context response is null");
                return;
            }
            if (actionExecutedContext.Response.Headers == null)
            {
                Logger.Debug("Action executed context response headers is null");
                return;
            }
            // Only exactly 200 takes this branch; 201 or 204 fall into the else branch.
            if (actionExecutedContext.Response.StatusCode == HttpStatusCode.OK)
            {
                var headers = GetController(actionExecutedContext).CurrentResponseHeaders;
                if (headers == null)
                {
                    Logger.Warn("Current response headers is null");
                    return;
                }
                if (headers.Count == 0)
                {
                    Logger.Warn("Current response headers is empty");
                    return;
                }
                foreach (var header in headers)
                {
                    // Each dictionary entry becomes one header whose name is the key and whose
                    // value is the entry's value.
                    actionExecutedContext.Response.Headers.Add(header.Key, header.Value);
                }
            }
            else
            {
                // Formatted with the invariant culture, so a 404 yields the header value "404".
                actionExecutedContext.Response.Headers.Add("X_STATUS",
                    ((int) actionExecutedContext.Response.StatusCode).ToString(CultureInfo.InvariantCulture));
                actionExecutedContext.Response.Headers.Add("WWW-Authenticate", "Basic realm=\"fake\"");
            }
        }
    }
}
