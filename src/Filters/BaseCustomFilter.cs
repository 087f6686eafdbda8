/*
 * Abstract action-filter base that gives subclasses a log4net logger and lets them reach the
 * executing controller as a BaseApiController, from either the before-action or the after-action
 * context.
 */
using log4net;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Obravel.API.Base.Controllers;

namespace Obravel.API.Base.Filters
{
    public abstract class BaseCustomFilter : ActionFilterAttribute
    {
        protected readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected static BaseApiController GetController(HttpActionContext actionContext)
        {
            // A direct cast, so an action on a controller not derived from BaseApiController
            // throws InvalidCastException.
            return (BaseApiController) actionContext.ControllerContext.Controller;
        }

        protected static BaseApiController GetController(HttpActionExecutedContext actionContext)
        {
            return (BaseApiController) actionContext.ActionContext.ControllerContext.Controller;
        }
    }
}
