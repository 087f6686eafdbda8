using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using Authorization.Web.Logic;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Microsoft.Owin;
using Obravel.API.Base.Controllers;
using Xunit;

namespace Obravel.API.Base.Tests
{
    [RoutePrefix("test")]
    public class TestController : OperationsController
    {
        public static ApplicationUserManager SeenUserManager;

        [Route("platform")]
        public byte GetPlatform() => Platform;

        [Route("user")]
        public string GetUser() => UserId + " " + Id;

        [Route("owin")]
        public string GetOwin()
        {
            SeenUserManager = UserManager;
            return Authentication.User.Identity.Name;
        }

        [Route("bad")]
        public IHttpActionResult GetBad() => BadRequest("bad app id");
    }

    public class ApiTests
    {
        private static readonly MemoryAppender Log = new MemoryAppender();
        private static readonly HttpMessageInvoker Server;

        static ApiTests()
        {
            BasicConfigurator.Configure(Log);
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            Server = new HttpMessageInvoker(new HttpServer(config));
        }

        private static HttpResponseMessage Send(string path, string platform = null, ClaimsPrincipal user = null, IOwinContext owin = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "https://localhost/test/" + path);
            if (platform != null) request.Headers.Add("X-APP-PLATFORM", platform);
            if (user != null) request.SetRequestContext(new HttpRequestContext { Principal = user });
            if (owin != null) request.SetOwinContext(owin);
            return Server.SendAsync(request, CancellationToken.None).Result;
        }

        private static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        private static ClaimsPrincipal Principal(string type, string value) =>
            new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(type, value) }, "test"));

        [Fact]
        public void PlatformComesFromTheHeaderElseTheNoneRow()
        {
            Assert.Equal("2", Body(Send("platform", "2")));
            Assert.Equal("1", Body(Send("platform"))); // the id of schema.sql's "None" row
        }

        [Fact]
        public void UserIdComesFromTheNameIdentifierClaim()
        {
            Assert.Equal("\"42 42\"", Body(Send("user", user: Principal(ClaimTypes.NameIdentifier, "42"))));
            Assert.Equal("\"0 0\"", Body(Send("user")));
        }

        [Fact]
        public void UserManagerAndAuthenticationComeFromTheOwinContext()
        {
            var userManager = new ApplicationUserManager();
            var owin = new OwinContext();
            owin.Set(typeof(ApplicationUserManager).FullName, userManager);
            owin.Request.User = Principal(ClaimTypes.Name, "ann");
            Assert.Equal("\"ann\"", Body(Send("owin", owin: owin)));
            Assert.Same(userManager, TestController.SeenUserManager);
        }

        [Fact]
        public void BadRequestLogsAWarning()
        {
            Log.Clear();
            var response = Send("bad");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("bad app id", Body(response));
            Assert.Contains(Log.GetEvents(), e => e.Level == Level.Warn && e.RenderedMessage == "bad app id");
        }
    }
}
