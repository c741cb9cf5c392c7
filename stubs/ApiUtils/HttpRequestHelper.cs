// Stand-in for the shared framework's sign-in: the user and application come from request headers.
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.Business;
using System;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public interface IHttpRequestHelper
    {
        RequestUser GetRequestUser(HttpRequest request);
    }

    public class HttpRequestHelper : IHttpRequestHelper
    {
        public RequestUser GetRequestUser(HttpRequest request)
        {
            Guid.TryParse(request.Headers["X-User-Id"], out var id);
            Guid.TryParse(request.Headers["X-Application-Id"], out var applicationId);
            return new RequestUser { Id = id, ApplicationId = applicationId };
        }
    }
}
