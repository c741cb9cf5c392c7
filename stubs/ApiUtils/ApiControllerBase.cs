// Stand-in for the shared framework's API controller base: runs a job for the signed-in user and wraps its answer.
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using System;
using System.Threading.Tasks;

namespace GALREVAN.Framework.ApiUtils.Controllers
{
    public abstract class ApiControllerBase : ControllerBase
    {
        private readonly IHttpRequestHelper _httpRequestHelper;
        private readonly ILogger _logger;

        protected ApiControllerBase(IHttpRequestHelper httpRequestHelper, ILogger logger)
        {
            _httpRequestHelper = httpRequestHelper;
            _logger = logger;
        }

        protected async Task<IActionResult> ExecuteFunction<T>(Func<RequestUser, Guid?, Task<T>> func)
        {
            try
            {
                var user = _httpRequestHelper.GetRequestUser(Request);
                Guid? applicationId = Guid.TryParse(Request.Query["applicationId"], out var id) ? id : null;
                var result = await func(user, applicationId);
                if (result is ResponseDelete || result is ResponseDeleteMulti)
                {
                    return Ok(result);
                }
                return Ok(new ResponseObject<T> { Code = 200, Message = "Success", Data = result });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return BadRequest(new ResponseObject<object> { Code = 400, Message = ex.Message });
            }
        }
    }
}
