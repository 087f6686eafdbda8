/*
 * Exception filter that logs the request URI and HTTP method, then the exception itself, through
 * log4net; it sets no response, so the framework's own error reply still goes out.
 */
using log4net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http.Filters;

namespace Obravel.API.Base.Filters
{
    public class ExceptionHandlingAttribute : ExceptionFilterAttribute
    {
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void OnException(HttpActionExecutedContext context)
        {
            if (context != null)
            {
                logger.ErrorFormat("Uri: {0}, properties {1}", context.Request.RequestUri, context.Request.Method);
                logger.Error(context.Exception);
            }
        }
    }
}
