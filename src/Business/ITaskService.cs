/*
 * Task storage that ProjectTemplateService uses to find tasks, load a project's tasks for export
 * and insert imported copies.
 */
using GALREVAN.ProjectManagement.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public interface ITaskService
    {
        Task<PmTask> FindAsync(Guid applicationId, Guid id);
        Task<List<PmTask>> GetByProjectAsync(Guid applicationId, Guid? projectId);
        Task<List<PmTask>> AddRangeAsync(List<PmTask> tasks);
    }
}
