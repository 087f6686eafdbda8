/*
 * Base controller that works out per-request caller values on first read and caches them in
 * nullable fields, so later reads on the same controller instance reuse them. The user id comes
 * from the request identity and the platform byte comes from the X-APP-PLATFORM header. When the
 * header is absent, empty or unparseable, the platform falls back to the id of the platform record
 * named "None". Actions may fill CurrentResponseHeaders, which UpdateResponseHeadersFilter copies
 * onto 200 responses. BadRequest logs its message before building the 400 result.
 */
using System;
using Microsoft.AspNet.Identity;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Results;
using Obravel.Logger;
using Obravel.PlatformVersions.DAL;
using Obravel.PlatformVersions.DAL.Services;

namespace Obravel.API.Base.Controllers
{
    public class BaseApiController : ApiController
    {
        private long? _userId;
        private byte? _platform;
        private Guid? _appId;

        [ApiExplorerSettings(IgnoreApi = true)]
        public IDictionary<string, string> CurrentResponseHeaders { get; protected set; }

        /// <summary>private id</summary>
        public long UserId
        {
            get
            {
                // The id is cached once a non-null id is found; with no User or Identity the field
                // stays null and the lookup is retried on the next read.
                _userId = _userId ?? User?.Identity?.GetUserId<long>();
                // An unauthenticated caller therefore reads as 0.
                return _userId ?? 0;
            }
            // Derived classes can set the id directly, which replaces the identity lookup.
            protected set => _userId = value;
        }

        /// <summary>string version of the Id</summary>
        public string Id => UserId.ToString();

        /// <summary>Platform id as specified in the request, the "None" platform by default</summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        public byte Platform
        {
            get
            {
                using (var ctx = new PlatformVersionContext())
                {
                    if (_platform.HasValue)
                    {
                        return _platform.Value;
                    }
                    // This fallback id is looked up before the header is checked, so it is ready
                    // for all three fallback paths below.
                    var platformNone = PlatformService.Find(ctx, "None").Id;
                    if (!Request.Headers.Contains("X-APP-PLATFORM"))
                    {
                        return platformNone;
                    }
                    // A header may carry several values; the first non-empty one wins.
                    var value = Request.Headers.GetValues("X-APP-PLATFORM").FirstOrDefault(x => !string.IsNullOrEmpty(x));
                    if (string.IsNullOrEmpty(value))
                    {
                        // _platform is known to be null here, so this yields the "None" id.
                        return _platform ?? platformNone;
                    }

                    // Text such as "ios" or "300" (above the byte range) fails to parse, is not
                    // cached and falls back to "None"; the header is parsed again on the next
                    // read.
                    if (byte.TryParse(value, out var platform))
                    {
                        _platform = platform;
                    }
                    return _platform ?? platformNone;
                }
            }
        }

        /// <summary>App id as specified in the request, null by default</summary>
        private Guid? AppId
        {
            get
            {
                if (_appId.HasValue)
                {
                    return _appId.Value;
                }

                if (!Request.Headers.Contains("X-APP-ID"))
                {
                    return _appId;
                }

                var value = Request.Headers.GetValues("X-APP-ID").FirstOrDefault(x => !string.IsNullOrEmpty(x));
                if (string.IsNullOrEmpty(value))
                {
                    return _appId;
                }

                if (Guid.TryParse(value, out var appId))
                {
                    _appId = appId;
                }

                return _appId;
            }
        }

        [NonAction, ApiExplorerSettings(IgnoreApi = true)]
        public bool IsValidAppId(string value)
        {
            return Guid.TryParse(value, out var appId) && IsValidAppId(appId);
        }

        [NonAction, ApiExplorerSettings(IgnoreApi = true)]
        public bool IsValidAppId(Guid appId, int? version = null, string key = null)
        {
            return true;
        }

        protected override BadRequestErrorMessageResult BadRequest(string message)
        {
            // Every 400 built through this overload is logged as a warning first.
            Log.w(message);
            return base.BadRequest(message);
        }
    }
}
