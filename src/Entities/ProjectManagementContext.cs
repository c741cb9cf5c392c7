/*
 * EF Core context with a template table and a task table.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Text.Json;

namespace GALREVAN.ProjectManagement.Entities
{
    public class ProjectManagementContext : DbContext
    {
        public ProjectManagementContext(DbContextOptions<ProjectManagementContext> options) : base(options)
        {
        }

        public DbSet<ProjectTemplate> ProjectTemplates { get; set; }
        public DbSet<PmTask> PmTasks { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // A template's tasks are kept as one JSON text column with default System.Text.Json
            // settings, so they never become PmTasks rows and keep their own ids.
            modelBuilder.Entity<ProjectTemplate>().Property(x => x.TasksObj).HasConversion(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null),
                v => JsonSerializer.Deserialize<List<PmTask>>(v, (JsonSerializerOptions)null));
        }
    }
}
