/*
 * Header fields for a new template; the subclass adds nothing, so both types carry the same data.
 */
namespace GALREVAN.ProjectManagement.Models
{
    public class TaskTemplateResquestModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class TaskTemplateRequestModel : TaskTemplateResquestModel
    {
    }
}
