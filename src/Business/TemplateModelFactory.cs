/*
 * Converts templates to view models and request bodies to templates, handing each task to
 * ITaskModelFactory. The mapper fills only same-named fields, so each method sets the task list
 * itself.
 */
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public class TemplateModelFactory : ITemplateModelFactory
    {
        private readonly ITaskModelFactory _taskModelFactory;

        public TemplateModelFactory(ITaskModelFactory taskModelFactory)
        {
            _taskModelFactory = taskModelFactory;
        }

        public async Task<TemplateViewModel> Create(ProjectTemplate template)
        {
            var ret = AutoMapperUtils.AutoMap<ProjectTemplate, TemplateViewModel>(template);
            // Built from TasksObj in the same order.
            ret.TemplateContentObj = (await template.TasksObj.SelectAsync(x => _taskModelFactory.CreateTemplate(x))).ToList();
            return ret;
        }

        public async Task<Pagination<TemplateViewModel>> Create(Pagination<ProjectTemplate> templates)
        {
            // TotalCount is carried over, so it still counts every match rather than only this
            // page.
            return new Pagination<TemplateViewModel>
            {
                Items = (await templates.Items.SelectAsync(x => Create(x))).ToList(),
                TotalCount = templates.TotalCount
            };
        }

        public async Task<ProjectTemplate> ConvertToProjectTemplate(TemplateResquestModel model)
        {
            var ret = AutoMapperUtils.AutoMap<TemplateResquestModel, ProjectTemplate>(model);
            // Tasks keep the Ids and ParentIds sent in the request, which is how a child names its
            // parent within the template.
            ret.TasksObj = (await _taskModelFactory.ConvertToPmTask(model.TemplateContentObj)).ToList();
            return ret;
        }
    }
}
