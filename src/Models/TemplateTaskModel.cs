/*
 * A template task as shown to clients, with permission flags that PmTask lacks, so mapping from a
 * task alone leaves them false.
 */
namespace GALREVAN.ProjectManagement.Models
{
    public class TemplateTaskModel : TaskBaseModel
    {
        public bool AllowToModify { get; set; }
        public bool AllowToChangeStatus { get; set; }
        public bool AllowToView { get; set; }
        public bool AllowToModifyCoordinator { get; set; }
        public bool AllowToModifyToDate { get; set; }
        public bool AllowToCreateSubTasks { get; set; }
    }
}
