// Stand-in for the shared framework's paging: the query base and one page of results.
using System.Collections.Generic;

namespace GALREVAN.Framework.Business
{
    public class PaginationRequest
    {
        public string Sort { get; set; }
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
    }

    public class Pagination<T>
    {
        public List<T> Items { get; set; }
        public int TotalCount { get; set; }
    }
}
