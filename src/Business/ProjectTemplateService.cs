/*
 * Keeps project templates per application and moves task trees between templates and projects.
 * Queries filter on the application id, and writes go through SaveAsync, which inserts when the Id
 * is empty and updates otherwise. Exports store tasks with their original ids and parent links in
 * the template's task list. ImportFromTemplate copies that list back as new tasks with fresh ids
 * and rewired links. Missing templates or tasks raise ArgumentException with TemplateNotFound or
 * TaskNotFound as the message.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public class ProjectTemplateService : IProjectTemplateService
    {
        private readonly ProjectManagementContext _context;
        private readonly ITaskService _taskService;

        public ProjectTemplateService(ProjectManagementContext context, ITaskService taskService)
        {
            _context = context;
            _taskService = taskService;
        }

        public async Task<Pagination<ProjectTemplate>> GetAllAsync(Guid applicationId, TemplateQueryModel query)
        {
            var templates = _context.ProjectTemplates.Where(x => x.ApplicationId == applicationId);
            if (!string.IsNullOrEmpty(query.FullTextSearch))
            {
                templates = templates.Where(x => x.Code.Contains(query.FullTextSearch) || x.Name.Contains(query.FullTextSearch));
            }
            if (!string.IsNullOrEmpty(query.Sort))
            {
                // Sort names a property, with a leading '-' for descending: "-name" resolves
                // case-insensitively to Name and sorts descending. A name that matches no public
                // property makes GetProperty return null, so reading Name throws.
                var property = typeof(ProjectTemplate).GetProperty(query.Sort.TrimStart('-'), BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance).Name;
                templates = query.Sort.StartsWith("-") ? templates.OrderByDescending(x => EF.Property<object>(x, property)) : templates.OrderBy(x => EF.Property<object>(x, property));
            }
            // TotalCount counts the filtered rows before paging; page N of size S skips (N-1)*S
            // rows, so page 2 of size 1 skips one.
            return new Pagination<ProjectTemplate>
            {
                TotalCount = await templates.CountAsync(),
                Items = await templates.Skip((query.CurrentPage - 1) * query.PageSize).Take(query.PageSize).ToListAsync()
            };
        }

        public async Task<ProjectTemplate> FindAsync(Guid applicationId, Guid id)
        {
            return await _context.ProjectTemplates.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public async Task<ProjectTemplate> FindAsync(Guid applicationId, string code)
        {
            return await _context.ProjectTemplates.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == code);
        }

        public async Task<ProjectTemplate> SaveAsync(Guid applicationId, ProjectTemplate template, RequestUser actor)
        {
            // The argument always sets the application, overwriting the template's own value.
            template.ApplicationId = applicationId;
            if (template.Id == Guid.Empty)
            {
                template.Id = Guid.NewGuid();
                _context.ProjectTemplates.Add(template);
            }
            else
            {
                // Update marks every column modified; an Id with no row makes SaveChangesAsync
                // throw, because EF Core expects one affected row.
                _context.ProjectTemplates.Update(template);
            }
            await _context.SaveChangesAsync();
            return template;
        }

        public async Task<ProjectTemplate> DeleteAsync(Guid applicationId, Guid id)
        {
            var template = await FindAsync(applicationId, id) ?? throw new ArgumentException("TemplateNotFound");
            _context.ProjectTemplates.Remove(template);
            await _context.SaveChangesAsync();
            return template;
        }

        public async Task<List<ProjectTemplate>> DeleteManyAsync(Guid applicationId, Guid[] ids)
        {
            // Ids that match nothing in this application are skipped; only templates actually
            // removed are returned.
            var templates = await _context.ProjectTemplates.Where(x => x.ApplicationId == applicationId && ids.Contains(x.Id)).ToListAsync();
            _context.ProjectTemplates.RemoveRange(templates);
            await _context.SaveChangesAsync();
            return templates;
        }

        public async Task<ProjectTemplate> CloneAsync(Guid applicationId, Guid id, TaskTemplateRequestModel model, RequestUser actor)
        {
            var source = await FindAsync(applicationId, id) ?? throw new ArgumentException("TemplateNotFound");
            // The request has no Id, so the copy's Id stays empty and SaveAsync inserts it; only
            // the task list comes from the source.
            var template = AutoMapperUtils.AutoMap<TaskTemplateRequestModel, ProjectTemplate>(model);
            template.TasksObj = source.TasksObj;
            return await SaveAsync(applicationId, template, actor);
        }

        public async Task<ProjectTemplate> ExportTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor)
        {
            var task = await FindTaskAsync(applicationId, taskId);
            // The task comes first, followed by its descendants in breadth-first order.
            template.TasksObj = (await GetDescendantsAsync(applicationId, task)).Prepend(task).ToList();
            return await SaveAsync(applicationId, template, actor);
        }

        public async Task<ProjectTemplate> ExportTaskTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor)
        {
            template.TasksObj = new List<PmTask> { await FindTaskAsync(applicationId, taskId) };
            return await SaveAsync(applicationId, template, actor);
        }

        public async Task<ProjectTemplate> ExportChilrenToTemplate(Guid applicationId, Guid taskId, ProjectTemplate template, RequestUser actor)
        {
            // The children still point at the exported task, which is absent from the list, so an
            // import makes them top-level.
            template.TasksObj = await GetDescendantsAsync(applicationId, await FindTaskAsync(applicationId, taskId));
            return await SaveAsync(applicationId, template, actor);
        }

        public async Task<List<PmTask>> ImportFromTemplate(Guid applicationId, Guid parentId, ImportTaskRequestModel model, RequestUser actor)
        {
            var template = await FindAsync(applicationId, model.TemplateId) ?? throw new ArgumentException("TemplateNotFound");
            var parent = await _taskService.FindAsync(applicationId, parentId);
            var tasks = template.TasksObj.Select(x => AutoMapperUtils.AutoMap<PmTask, PmTask>(x)).ToList();
            // Every copy gets its new id before the loop, so a link to a task listed later still
            // finds that task's new id.
            tasks.ForEach(x => x.Id = Guid.NewGuid());
            for (var i = 0; i < tasks.Count; i++)
            {
                // Links are rewired by position, with copy i matching template task i. For [A(id
                // a), B(parent a)], B's parent is at index 0, so B's copy points at A's copy; a
                // parent not in the list gives -1.
                var parentIndex = template.TasksObj.FindIndex(x => x.Id == template.TasksObj[i].ParentId);
                // When no task has the id parentId, parent is null: top-level copies get no parent
                // and parentId becomes the project id. Otherwise every copy joins the parent's
                // project.
                tasks[i].ParentId = parentIndex >= 0 ? tasks[parentIndex].Id : parent?.Id;
                tasks[i].ProjectId = parent == null ? parentId : parent.ProjectId;
                tasks[i].ApplicationId = applicationId;
            }
            return await _taskService.AddRangeAsync(tasks);
        }

        private async Task<PmTask> FindTaskAsync(Guid applicationId, Guid taskId)
        {
            return await _taskService.FindAsync(applicationId, taskId) ?? throw new ArgumentException("TaskNotFound");
        }

        private async Task<List<PmTask>> GetDescendantsAsync(Guid applicationId, PmTask task)
        {
            var tasks = await _taskService.GetByProjectAsync(applicationId, task.ProjectId);
            var descendants = tasks.Where(x => x.ParentId == task.Id).ToList();
            // The list grows while it is scanned, so each added child is itself searched. With A
            // parent of B and B parent of C, this yields [B, C]. The walk needs ParentId links
            // without cycles.
            for (var i = 0; i < descendants.Count; i++)
            {
                descendants.AddRange(tasks.Where(x => x.ParentId == descendants[i].Id));
            }
            return descendants;
        }
    }
}
