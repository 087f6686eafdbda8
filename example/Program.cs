/*
 * Runs one GET through the Web API pipeline in memory, with no network listener: Main builds the
 * request from the URL argument and an optional X-APP-PLATFORM value, AppsController answers it,
 * and Main prints the status line, headers and body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using log4net.Config;
using Obravel.API.Base.Controllers;
using Obravel.API.Base.Filters;

namespace Obravel.API.Base.Example
{
    [RoutePrefix("api/apps")]
    public class AppsController : OperationsController
    {
        /// <summary>
        /// RequireHttps refuses an http URL, which the tests show as 403 with reason HTTPS
        /// Required.
        /// </summary>
        [Route("{appId}"), RequireHttps]
        public IHttpActionResult Get(string appId)
        {
            if (!IsValidAppId(appId))
            {
                return BadRequest("Invalid app id " + appId);
            }
            // Platform is a byte, so a header value of 2 comes back as X-APP-PLATFORM: 2; the
            // tests show these headers added to the OK response.
            CurrentResponseHeaders = new Dictionary<string, string> { ["X-APP-PLATFORM"] = Platform.ToString() };
            return Ok();
        }
    }

    /// <summary>Usage: Example URL [X-APP-PLATFORM]. Sends one request to AppsController and prints the response.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            BasicConfigurator.Configure();
            var config = new HttpConfiguration();
            // Without this the Route attributes are not registered and no URL reaches
            // AppsController.
            config.MapHttpAttributeRoutes();
            var request = new HttpRequestMessage(HttpMethod.Get, args[0]);
            if (args.Length > 1)
            {
                request.Headers.Add("X-APP-PLATFORM", args[1]);
            }
            using (var server = new HttpMessageInvoker(new HttpServer(config)))
            {
                var response = server.SendAsync(request, CancellationToken.None).Result;
                Console.WriteLine((int) response.StatusCode + " " + response.ReasonPhrase);
                Console.Write(response.Headers);
                // With no content the null becomes an empty line.
                Console.WriteLine(response.Content?.ReadAsStringAsync().Result);
            }
        }
    }
}
