/*
 * Names the template whose tasks an import copies.
 */
using System;

namespace GALREVAN.ProjectManagement.Models
{
    public class ImportTaskRequestModel
    {
        public Guid TemplateId { get; set; }
    }
}
