// Stand-in for ASP.NET Identity (Microsoft.AspNet.Identity and its Owin part), which no registry here serves:
// only the two calls that src/ makes.
using System;
using System.Globalization;
using System.Security.Claims;
using System.Security.Principal;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity
{
    public static class IdentityExtensions
    {
        /// <summary>The user's id from the identity's NameIdentifier claim, default(T) without one</summary>
        public static T GetUserId<T>(this IIdentity identity) where T : IConvertible
        {
            var value = (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
            return value == null ? default(T) : (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinContextExtensions
    {
        /// <summary>The manager that the host put into the OWIN context under its type's full name</summary>
        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            return context.Get<TManager>(typeof(TManager).FullName);
        }
    }
}
