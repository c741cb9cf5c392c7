// Stand-in for the shared framework's response types: every answer is {code, message, data}.
using GALREVAN.Framework.Business;
using System;
using System.Collections.Generic;

namespace GALREVAN.Framework.ApiUtils.Responses
{
    public class ResponseObject<T>
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    public class ResponseList<T> : ResponseObject<List<T>>
    {
    }

    public class ResponsePagination<T> : ResponseObject<Pagination<T>>
    {
    }

    public class ResponseDeleteModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class ResponseDelete : ResponseObject<ResponseDeleteModel>
    {
    }

    public class ResponseDeleteMulti : ResponseObject<IEnumerable<Guid>>
    {
    }
}
