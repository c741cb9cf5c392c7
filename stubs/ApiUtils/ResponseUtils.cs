// Stand-in for the shared framework's response helpers.
using GALREVAN.Framework.ApiUtils.Responses;
using System;
using System.Collections.Generic;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public static class ResponseUtils
    {
        public static ResponseDelete CreateResponseDelete(Guid id, string name)
        {
            return new ResponseDelete { Code = 200, Message = "Success", Data = new ResponseDeleteModel { Id = id, Name = name } };
        }

        public static ResponseDeleteMulti CreateReponseDeleteMulti(IEnumerable<Guid> ids)
        {
            return new ResponseDeleteMulti { Code = 200, Message = "Success", Data = ids };
        }
    }
}
