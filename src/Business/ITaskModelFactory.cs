/*
 * Converts between task request models, task entities and the template task view, one item or a
 * whole sequence at a time.
 */
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public interface ITaskModelFactory
    {
        Task<PmTask> ConvertToPmTask(TaskBaseModel model);
        Task<IEnumerable<PmTask>> ConvertToPmTask(IEnumerable<TaskBaseModel> models);
        Task<TemplateTaskModel> CreateTemplate(PmTask task);
    }
}
