/*
 * Body that creates or replaces a template; an omitted task list stays an empty list rather than
 * null.
 */
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.Models
{
    public class TemplateResquestModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<TaskBaseModel> TemplateContentObj { get; set; } = new List<TaskBaseModel>();
    }
}
