/*
 * Reads and inserts tasks through the EF Core context, always filtering reads by application id.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.ProjectManagement.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.Business
{
    public class TaskService : ITaskService
    {
        private readonly ProjectManagementContext _context;

        public TaskService(ProjectManagementContext context)
        {
            _context = context;
        }

        public async Task<PmTask> FindAsync(Guid applicationId, Guid id)
        {
            return await _context.PmTasks.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public async Task<List<PmTask>> GetByProjectAsync(Guid applicationId, Guid? projectId)
        {
            // A null projectId matches tasks without a project, since EF Core keeps C# null
            // equality.
            return await _context.PmTasks.Where(x => x.ApplicationId == applicationId && x.ProjectId == projectId).ToListAsync();
        }

        public async Task<List<PmTask>> AddRangeAsync(List<PmTask> tasks)
        {
            // All tasks are inserted in one SaveChangesAsync; an Id already stored makes it throw,
            // and nothing from the batch is kept. The same list is returned.
            _context.PmTasks.AddRange(tasks);
            await _context.SaveChangesAsync();
            return tasks;
        }
    }
}
