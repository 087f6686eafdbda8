/*
 * Gives controllers under the api/Operations prefix the request's OWIN authentication manager and
 * an application user manager, which comes from the OWIN context unless one has been assigned.
 */
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using log4net;
using log4net.Config;
using log4net.Util;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Obravel.API.Base.Filters;


namespace Obravel.API.Base.Controllers
{
     [RoutePrefix("api/Operations")]
    [UpdateResponseHeadersFilter]
    public class OperationsController : BaseApiController
    {
        protected Authorization.Web.Logic.ApplicationUserManager _userManager;

        protected IAuthenticationManager Authentication
        {
            get { return Request.GetOwinContext().Authentication; }
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        public Authorization.Web.Logic.ApplicationUserManager UserManager
        {
            // While the field is null, each read fetches the OWIN context's user manager again
            // without storing it; only this class can assign the field, through the private
            // setter.
            get { return _userManager ?? Request.GetOwinContext().GetUserManager<Authorization.Web.Logic.ApplicationUserManager>(); }
            private set { _userManager = value; }
        }
    }
}
