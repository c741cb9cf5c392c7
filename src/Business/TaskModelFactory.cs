/*
 * Maps task request models to task entities, and tasks to template task views, with the shared
 * mapper, returning already completed tasks; the sequence overload converts each item.
 */
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public class TaskModelFactory : ITaskModelFactory
    {
        public Task<PmTask> ConvertToPmTask(TaskBaseModel model)
        {
            // TaskBaseModel has no ProjectId or ApplicationId, so those stay unset on the result.
            return Task.FromResult(AutoMapperUtils.AutoMap<TaskBaseModel, PmTask>(model));
        }

        public async Task<IEnumerable<PmTask>> ConvertToPmTask(IEnumerable<TaskBaseModel> models)
        {
            return await models.SelectAsync(x => ConvertToPmTask(x));
        }

        public Task<TemplateTaskModel> CreateTemplate(PmTask task)
        {
            return Task.FromResult(AutoMapperUtils.AutoMap<PmTask, TemplateTaskModel>(task));
        }
    }
}
