/*
 * Adds search text, matched against code or name, to the inherited paging.
 */
using GALREVAN.Framework.Business;

namespace GALREVAN.ProjectManagement.Models
{
    public class TemplateQueryModel : PaginationRequest
    {
        public string FullTextSearch { get; set; }
    }
}
