/*
 * A template's header fields and its task list, which starts empty so a new template stores an
 * empty array rather than null.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.Entities
{
    public class ProjectTemplate
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<PmTask> TasksObj { get; set; } = new List<PmTask>();
    }
}
