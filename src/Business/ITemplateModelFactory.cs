/*
 * Turns stored templates, singly or a page at a time, into view models, and request bodies into
 * templates ready to save.
 */
using GALREVAN.Framework.Business;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public interface ITemplateModelFactory
    {
        Task<TemplateViewModel> Create(ProjectTemplate template);
        Task<Pagination<TemplateViewModel>> Create(Pagination<ProjectTemplate> templates);
        Task<ProjectTemplate> ConvertToProjectTemplate(TemplateResquestModel model);
    }
}
