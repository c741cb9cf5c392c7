/*
 * Template as returned to clients; TemplateContentObj has no same-named entity field and is filled
 * by TemplateModelFactory.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.Models
{
    public class TemplateViewModel
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<TemplateTaskModel> TemplateContentObj { get; set; }
    }
}
