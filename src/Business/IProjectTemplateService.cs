/*
 * Declares the template operations the API relies on, each scoped by an application id: paged
 * listing, lookup by id or code, saving, deleting and cloning, plus moving tasks between projects
 * and templates. The three export calls store a task tree into a template, and the import call
 * copies a template's tasks under a task or into a project.
 */
using GALREVAN.Framework.Business;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public interface IProjectTemplateService
    {
        Task<Pagination<ProjectTemplate>> GetAllAsync(Guid applicationId, TemplateQueryModel query);
        Task<ProjectTemplate> FindAsync(Guid applicationId, Guid id);
        Task<ProjectTemplate> FindAsync(Guid applicationId, string code);
        Task<ProjectTemplate> SaveAsync(Guid applicationId, ProjectTemplate template, RequestUser actor);
        Task<ProjectTemplate> DeleteAsync(Guid applicationId, Guid id);
        Task<List<ProjectTemplate>> DeleteManyAsync(Guid applicationId, Guid[] ids);
        Task<ProjectTemplate> CloneAsync(Guid applicationId, Guid id, TaskTemplateRequestModel model, RequestUser actor);
        Task<ProjectTemplate> ExportTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor);
        Task<ProjectTemplate> ExportTaskTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor);
        Task<ProjectTemplate> ExportChilrenToTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor);
        /// <summary>
        /// Returns the newly created task copies, which carry fresh ids.
        /// </summary>
        Task<List<PmTask>> ImportFromTemplate(Guid applicationId, Guid parentId, ImportTaskRequestModel model, RequestUser actor);
    }
}
