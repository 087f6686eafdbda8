/*
 * Drives the API base controller through an in-memory HttpServer and checks what each request
 * yields: platform from the X-APP-PLATFORM header, user id from claims, OWIN user manager and
 * principal, logged warnings and errors, extra response headers, HTTPS enforcement and app-id
 * checks, plus binding of Graph JSON to the Facebook view models. TestController exposes each
 * inherited member on its own route, and Send builds every request, so tests vary only path,
 * header, principal, OWIN context and scheme. The server and MemoryAppender are static and shared,
 * so log tests clear the appender first.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using Authorization.Web.Logic;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Microsoft.Owin;
using Obravel.API.Base.Controllers;
using Obravel.API.Base.Filters;
using Obravel.API.Base.Helpers;
using Xunit;

namespace Obravel.API.Base.Tests
{
    [RoutePrefix("test")]
    public class TestController : OperationsController
    {
        /// <summary>
        /// Static so the test can read, after the request, the manager the controller saw; Web API
        /// makes a new controller per request.
        /// </summary>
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

        [Route("headers/{count}")]
        public IHttpActionResult GetHeaders(int count)
        {
            // A negative count skips the assignment, so CurrentResponseHeaders is never set; zero
            // sets an empty dictionary.
            if (count >= 0)
            {
                CurrentResponseHeaders = Enumerable.Range(0, count).ToDictionary(i => "X-TEST-" + i, i => "value");
            }
            return Ok();
        }

        /// <summary>
        /// The ExceptionHandlingAttribute registered in the static constructor turns this into a
        /// 500 and logs it.
        /// </summary>
        [Route("throw")]
        public void GetThrow() => throw new InvalidOperationException("boom");

        [Route("secure"), RequireHttps]
        public string GetSecure() => "secure";

        /// <summary>
        /// The optional segment with an empty default lets the bare path app reach IsValidAppId
        /// with an empty id.
        /// </summary>
        [Route("app/{appId?}")]
        public bool GetApp(string appId = "") => IsValidAppId(appId);
    }

    public class ApiTests
    {
        /// <summary>
        /// Becomes the root appender in the static constructor, so tests can read log events in
        /// memory.
        /// </summary>
        private static readonly MemoryAppender Log = new MemoryAppender();
        private static readonly HttpMessageInvoker Server;

        static ApiTests()
        {
            BasicConfigurator.Configure(Log);
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            // This global filter produces the 500 and the error lines that
            // ExceptionsAreLoggedWithTheRequest expects.
            config.Filters.Add(new ExceptionHandlingAttribute());
            Server = new HttpMessageInvoker(new HttpServer(config));
        }

        private static HttpResponseMessage Send(string path, string platform = null, ClaimsPrincipal user = null, IOwinContext owin = null, string scheme = "https")
        {
            var request = new HttpRequestMessage(HttpMethod.Get, scheme + "://localhost/test/" + path);
            if (platform != null) request.Headers.Add("X-APP-PLATFORM", platform);
            if (user != null) request.SetRequestContext(new HttpRequestContext { Principal = user });
            // The controller's UserManager and Authentication come from the context stored here.
            if (owin != null) request.SetOwinContext(owin);
            return Server.SendAsync(request, CancellationToken.None).Result;
        }

        private static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// A non-empty authentication type makes the identity count as authenticated.
        /// </summary>
        private static ClaimsPrincipal Principal(string type, string value) =>
            new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(type, value) }, "test"));

        [Fact]
        public void PlatformComesFromTheHeaderElseTheNoneRow()
        {
            Assert.Equal("2", Body(Send("platform", "2")));
            Assert.Equal("1", Body(Send("platform"))); // the id of schema.sql's "None" row
        }

        [Fact]
        public void PlatformFallsBackToNoneForAnEmptyOrNonNumericHeader()
        {
            Assert.Equal("1", Body(Send("platform", "")));
            Assert.Equal("1", Body(Send("platform", "ios")));
        }

        [Fact]
        public void UserIdComesFromTheNameIdentifierClaim()
        {
            Assert.Equal("\"42 42\"", Body(Send("user", user: Principal(ClaimTypes.NameIdentifier, "42"))));
            // No NameIdentifier claim gives 0 for both.
            Assert.Equal("\"0 0\"", Body(Send("user")));
        }

        [Fact]
        public void UserManagerAndAuthenticationComeFromTheOwinContext()
        {
            var userManager = new ApplicationUserManager();
            var owin = new OwinContext();
            // Stored under the type's full name, the key GetUserManager reads, so the controller
            // gets this same instance.
            owin.Set(typeof(ApplicationUserManager).FullName, userManager);
            // Authentication.User is this principal, so the body is its Name claim.
            owin.Request.User = Principal(ClaimTypes.Name, "ann");
            Assert.Equal("\"ann\"", Body(Send("owin", owin: owin)));
            Assert.Same(userManager, TestController.SeenUserManager);
        }

        [Fact]
        public void BadRequestLogsAWarning()
        {
            // Drops events from earlier tests, since the appender is shared.
            Log.Clear();
            var response = Send("bad");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("bad app id", Body(response));
            // The message goes both into the body and into a Warn event.
            Assert.Contains(Log.GetEvents(), e => e.Level == Level.Warn && e.RenderedMessage == "bad app id");
        }

        [Fact]
        public void ResponseHeadersAreAddedOnOkAndTheStatusOnAnError()
        {
            var ok = Send("headers/1");
            Assert.Equal("value", ok.Headers.GetValues("X-TEST-0").Single());
            Assert.False(ok.Headers.Contains("X_STATUS"));
            // headers/0 sets an empty dictionary and headers/-1 none; both give 200 with no
            // headers.
            foreach (var none in new[] { Send("headers/0"), Send("headers/-1") })
            {
                Assert.Equal(HttpStatusCode.OK, none.StatusCode);
                Assert.Empty(none.Headers);
            }
            var error = Send("bad");
            Assert.Equal("400", error.Headers.GetValues("X_STATUS").Single());
            // An error response also carries a Basic challenge.
            Assert.Equal("Basic realm=\"fake\"", error.Headers.WwwAuthenticate.ToString());
        }

        [Fact]
        public void ExceptionsAreLoggedWithTheRequest()
        {
            Log.Clear();
            Assert.Equal(HttpStatusCode.InternalServerError, Send("throw").StatusCode);
            var errors = Log.GetEvents().Where(e => e.Level == Level.Error).Select(e => e.RenderedMessage).ToList();
            // One error line names the URI and method; another holds the exception.
            Assert.Contains("Uri: https://localhost/test/throw, properties GET", errors);
            Assert.Contains(errors, e => e.Contains("InvalidOperationException: boom"));
        }

        [Fact]
        public void HttpIsRefusedAndHttpsServed()
        {
            var refused = Send("secure", scheme: "http");
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            // The refusal is a 403, not a redirect.
            Assert.Equal("HTTPS Required", refused.ReasonPhrase);
            Assert.Equal("\"secure\"", Body(Send("secure")));
        }

        [Fact]
        public void OnlyAGuidIsAValidAppId()
        {
            Assert.Equal("true", Body(Send("app/" + Guid.NewGuid())));
            Assert.Equal("false", Body(Send("app/ios")));
            // The bare path binds the empty default id.
            Assert.Equal("false", Body(Send("app")));
        }

        [Fact]
        public void FacebookGraphAnswersBind()
        {
            var user = Json("{\"id\":\"7\",\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"name\":\"Ann Lee\",\"email\":\"ann@example.com\"}")
                .ReadAsAsync<FacebookUserViewModel>().Result;
            // Graph keys such as first_name bind to the view model properties that ToString lists.
            Assert.Equal("Id=7, FirstName=Ann, LastName=Lee, UserName=Ann Lee, Email=ann@example.com", user.ToString());
            // The picture URL is built from the id alone.
            Assert.Equal("https://graph.facebook.com/7/picture?type=large", user.ImageUrl);
            // Fields lists the same Graph keys the JSON above uses.
            Assert.Equal("id,first_name,last_name,name,email", FacebookUserViewModel.Fields);
            Assert.Equal("Id=9", Json("{\"id\":\"9\"}").ReadAsAsync<FacebookApp>().Result.ToString());
            Assert.Equal("id", FacebookApp.Fields);
        }

        /// <summary>
        /// The JSON media type lets ReadAsAsync pick the JSON formatter.
        /// </summary>
        private static HttpContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");
    }
}
