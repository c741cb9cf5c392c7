/*
 * Defines a project task with its priority and status enums. Tasks form a tree through ParentId
 * and are stored both as PmTasks rows and inside templates' JSON task lists.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.Entities
{
    /// <summary>
    /// Members take 0, 1 and 2 in order; these numbers are what gets stored and sent as JSON by
    /// default, so reordering changes existing data.
    /// </summary>
    public enum PmTaskPriority
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Likewise, New is 0, InProgress is 1 and Done is 2.
    /// </summary>
    public enum PmTaskStatus
    {
        New,
        InProgress,
        Done
    }

    public class PmTask
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid? ProjectId { get; set; }
        public Guid? ParentId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? EstimateFromDate { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public DateTime? FinishDate { get; set; }
        public double EstimateTime { get; set; }
        public double ActualTime { get; set; }
        public PmTaskPriority PriorityObj { get; set; }
        public PmTaskStatus StatusObj { get; set; }
        public List<Guid> ManagementObj { get; set; }
        public List<Guid> OwnerObj { get; set; }
        public List<Guid> SupervisorObj { get; set; }
        public List<Guid> CoordinatorObj { get; set; }
        public List<Guid> AssigneeObj { get; set; }
    }
}
