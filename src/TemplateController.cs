/*
 * Serves an HTTP API for project templates and the task lists stored inside them, with absolute
 * routes for exporting tasks into templates and importing templates into projects or tasks. Each
 * action runs its body inside the base ExecuteFunction wrapper, which passes the requesting user
 * and an optional application id. The explicit id wins over the user's own. Reads and writes go
 * through the template service, and view models come from the two model factories. Task lists sent
 * back pass through ConvertFromEntity. Writes that create, change or delete templates also record
 * one audit event through the logging service once the service call has returned.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Logging;
using GALREVAN.Framework.Logging.Models.Enums;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.TemplateAPIs
{
    /// <summary>
    /// Routes combine the version segment with the controller name, so most actions sit under
    /// v{version}/Template. The export and import actions further down use absolute routes and
    /// leave this prefix.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/[controller]")]
    [ApiController]
    public class TemplateController : ApiControllerBase
    {
        /// <summary>
        /// Services injected by the constructor and kept for the life of the controller. The
        /// template service does all persistence. The factories convert between request models,
        /// entities and view models.
        /// </summary>
        private readonly ITaskService _taskService;
        private readonly IPermissionValidator _permissionValidation;
        private readonly IProjectTemplateService _projectTemplateService;
        private readonly ITemplateModelFactory _templateModelFactory;
        private readonly ITaskModelFactory _taskModelFactory;
        private readonly GALREVAN.Framework.Logging.ILoggingService _loggingService;

        /// <summary>
        /// The request helper and logger go to the base class. The remaining dependencies are kept
        /// in the fields above for use by the actions.
        /// </summary>
        public TemplateController(ITaskService taskService, IPermissionValidator permissionValidation, IProjectTemplateService projectTemplateService, ITemplateModelFactory templateModelFactory, ITaskModelFactory taskModelFactory, GALREVAN.Framework.Logging.ILoggingService loggingService, IHttpRequestHelper httpRequestHelper, Microsoft.Extensions.Logging.ILogger<TemplateController> logger) : base(httpRequestHelper, logger)
        {
            _taskService = taskService;
            _permissionValidation = permissionValidation;
            _projectTemplateService = projectTemplateService;
            _loggingService = loggingService;
            _taskModelFactory = taskModelFactory;
            _templateModelFactory = templateModelFactory;
        }

        [HttpGet]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponsePagination<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int page = 1, [FromQuery] int size = 20, [FromQuery] string sort = "", [FromQuery] string filter = "{}")
        {
            // The lambda's user and optional application id come from the wrapper. The value it
            // returns becomes the response body.
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                // The filter is JSON matched to TemplateQueryModel without regard to property-name
                // case. The default "{}" gives a model with default values.
                var baseQueryModel = JsonSerializer.Deserialize<TemplateQueryModel>(filter, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                // Query-string values overwrite whatever the filter JSON held. For example, filter
                // {"pageSize":5} with size=20 ends with PageSize 20, and an empty sort replaces
                // any sort given in the filter.
                baseQueryModel.Sort = sort;
                baseQueryModel.PageSize = size;
                baseQueryModel.CurrentPage = page;
                var res = await _projectTemplateService.GetAllAsync(applicationId ?? user.ApplicationId, baseQueryModel);
                return await _templateModelFactory.Create(res);
            });
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                // The lookup is scoped to the application, so an id from another application
                // counts as not found here.
                var res = await _projectTemplateService.FindAsync(applicationId ?? user.ApplicationId, id);
                if (res == null)
                {
                    // Absence is reported by throwing, and the wrapper turns the exception into
                    // the response.
                    throw new ArgumentException("TemplateNotFound");
                }
                var ret = await _templateModelFactory.Create(res);
                return ret;
            });
        }

        [HttpPost]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] TemplateResquestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? applicationId) =>
            {
                var appId = applicationId ?? actor.ApplicationId;
                // The request body becomes a new template entity through the factory before it is
                // saved.
                var projectTemplate = await _templateModelFactory.ConvertToProjectTemplate(model);
                var res = await _projectTemplateService.SaveAsync(appId, projectTemplate, actor);
                var ret = await _templateModelFactory.Create(res);

                // The event is recorded after the save and the view-model conversion, so it
                // carries the id and name of the stored template.
                _loggingService.TrackEvent(appId, actor, "ProjectManagement", ActionEvent.CREATE, "ProjectTemplate", ret.Id.ToString(), "CreateProjectTemplate[" + ret.Name + "]");

                // The factory's task content is replaced by tasks run through ConvertFromEntity,
                // so each task in the response carries the permission flags set there.
                ret.TemplateContentObj = (await res.TasksObj.SelectAsync(async x => await ConvertFromEntity(x, actor))).ToList();
                return ret;
            });
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Update(Guid id, [FromBody] TemplateResquestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;

                // The stored template serves only as an existence check. The entity saved below is
                // built from the request body alone.
                var projectTemplate = await _projectTemplateService.FindAsync(applicationId, id);
                if (projectTemplate == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                var projectTemplateUpdate = await _templateModelFactory.ConvertToProjectTemplate(model);
                // The route id is forced onto the converted entity, so any id in the body is
                // ignored and the save targets the existing template.
                projectTemplateUpdate.Id = id;
                var res = await _projectTemplateService.SaveAsync(applicationId, projectTemplateUpdate, actor);
                var ret = await _templateModelFactory.Create(res);

                _loggingService.TrackEvent(applicationId, actor, "ProjectManagement", ActionEvent.UPDATE, "ProjectTemplate", ret.Id.ToString(), "UpdateProjectTemplate[" + ret.Name + "]");

                // As in Create, the task list is rebuilt from the saved entity so that each task
                // carries the permission flags.
                ret.TemplateContentObj = (await res.TasksObj.SelectAsync(async x => await ConvertFromEntity(x, actor))).ToList();

                return ret;
            });
        }

        [HttpGet("{id}/tasks")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetTasksById(Guid id)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var res = await _projectTemplateService.FindAsync(applicationId ?? user.ApplicationId, id);
                if (res == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                // Returns every task of the template, each converted through ConvertFromEntity.
                return (await res.TasksObj.SelectAsync(x => ConvertFromEntity(x, user))).ToList();
            });
        }

        /// <summary>
        /// Return a template by code
        /// </summary>
        [HttpGet("bycode/{code}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<ProjectTemplate>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetTasksByCode(string code)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                // Unlike the id lookups, there is no not-found check here. The stored entity is
                // returned as is, without the view-model factory or task conversion.
                var res = await _projectTemplateService.FindAsync(applicationId ?? user.ApplicationId, code);
                return res;
            });
        }

        [HttpGet("{id}/tasks/{taskId}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetTaskById(Guid id, Guid taskId)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var res = await _projectTemplateService.FindAsync(applicationId ?? user.ApplicationId, id);
                if (res == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                // Loads the template scoped to the application and returns its tasks converted
                // through ConvertFromEntity.
                return (await res.TasksObj.SelectAsync(x => ConvertFromEntity(x, user))).ToList();
            });
        }

        [HttpPost("{id}/tasks")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> AddTask(Guid id, Guid taskId, [FromBody] TaskBaseModel newTask)
        {
            // A missing body is rejected before the wrapper runs and before any template lookup.
            if (newTask == null)
            {
                throw new ArgumentNullException("newTask");
            }

            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var res = await _projectTemplateService.FindAsync(appId, id);
                if (res == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                // A task sent without an id gets a fresh one. So the duplicate check below can
                // only match when the caller supplies an id already used in this template.
                if (newTask.Id == Guid.Empty)
                {
                    newTask.Id = Guid.NewGuid();
                }
                // Task ids must be unique within one template's list. A second add with the same
                // id fails with "TaskExist" and nothing is saved.
                PmTask existTask = res.TasksObj.FirstOrDefault(x => x.Id == newTask.Id);
                if (existTask != null)
                {
                    throw new Exception("TaskExist");
                }
                // The converted task goes at the end of the stored list, and the whole template is
                // then saved with it.
                res.TasksObj.Add(await _taskModelFactory.ConvertToPmTask(newTask));
                res = await _projectTemplateService.SaveAsync(appId, res, user);

                _loggingService.TrackEvent(appId, user, "ProjectManagement", ActionEvent.UPDATE, "ProjectTemplate", res.Id.ToString(), "UpdateProjectTemplate[" + res.Name + "]");

                // The response is the full task list after the save, not only the added task.
                return (await res.TasksObj.SelectAsync(x => ConvertFromEntity(x, user))).ToList();
            });
        }

        [HttpPut("{id}/tasks/{taskId}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TaskBaseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> SaveTaskById(Guid id, Guid taskId, [FromBody] TaskBaseModel newTask)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var res = await _projectTemplateService.FindAsync(appId, id);
                if (res == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                // The task must already exist. Replacing an unknown id fails with "TaskNotFound"
                // rather than adding it.
                var existedTask = res.TasksObj.FirstOrDefault(x => x.Id == taskId);
                if (existedTask == null)
                {
                    throw new Exception("TaskNotFound");
                }

                //replace Task
                res.TasksObj.RemoveAll(x => x.Id == taskId);

                // The route id overrides any id in the body, so the replacement keeps the identity
                // that was removed.
                newTask.Id = taskId;

                res.TasksObj.Add(await _taskModelFactory.ConvertToPmTask(newTask));
                res = await _projectTemplateService.SaveAsync(appId, res, user);

                _loggingService.TrackEvent(appId, user, "ProjectManagement", ActionEvent.UPDATE, "ProjectTemplate", res.Id.ToString(), "UpdateProjectTemplate[" + res.Name + "]");

                // The task is looked up again in the saved template, so the response reflects
                // whatever the save returned.
                var t = res.TasksObj.FirstOrDefault(x => x.Id == taskId);
                return await ConvertFromEntity(t, user);
            });
        }

        [HttpPatch("{id}/tasks/{taskId}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TaskBaseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> SaveTaskByIdPatch(Guid id, Guid taskId, [FromBody] TaskPatchRequestModel updateTask)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var templateUpdate = await _projectTemplateService.FindAsync(appId, id);
                if (templateUpdate == null)
                {
                    throw new ArgumentException("TemplateNotFound");
                }

                // The task is edited in place. The changes reach the save below because the found
                // object is the one held in the template's task list.
                var existedTask = templateUpdate.TasksObj.FirstOrDefault(x => x.Id == taskId);
                if (existedTask == null)
                {
                    throw new Exception("TaskNotFound");
                }
                // Only fields present in the patch are copied. Strings must be non-blank, so an
                // empty or whitespace value cannot clear a stored field and leaves it unchanged.
                if (!string.IsNullOrWhiteSpace(updateTask.Code))
                {
                    existedTask.Code = updateTask.Code;
                }

                if (!string.IsNullOrWhiteSpace(updateTask.Name))
                {
                    existedTask.Name = updateTask.Name;
                }

                if (!string.IsNullOrWhiteSpace(updateTask.Description))
                {
                    existedTask.Description = updateTask.Description;
                }

                // Dates and object fields are copied when not null. The nullable numbers and enums
                // below are unwrapped with Value once the null check passes.
                if (updateTask.EstimateFromDate != null)
                {
                    existedTask.EstimateFromDate = updateTask.EstimateFromDate;
                }
                if (updateTask.FromDate != null)
                {
                    existedTask.FromDate = updateTask.FromDate;
                }

                if (updateTask.ToDate != null)
                {
                    existedTask.ToDate = updateTask.ToDate;
                }

                if (updateTask.FinishDate != null)
                {
                    existedTask.FinishDate = updateTask.FinishDate;
                }
                if (updateTask.EstimateTime != null)
                {
                    existedTask.EstimateTime = updateTask.EstimateTime.Value;
                }
                if (updateTask.ActualTime != null)
                {
                    existedTask.ActualTime = updateTask.ActualTime.Value;
                }
                if (updateTask.PriorityObj != null)
                {
                    existedTask.PriorityObj = updateTask.PriorityObj.Value;
                }
                if (updateTask.StatusObj != null)
                {
                    existedTask.StatusObj = updateTask.StatusObj.Value;
                }
                if (updateTask.ManagementObj != null)
                {
                    existedTask.ManagementObj = updateTask.ManagementObj;
                }
                if (updateTask.OwnerObj != null)
                {
                    existedTask.OwnerObj = updateTask.OwnerObj;
                }
                if (updateTask.SupervisorObj != null)
                {
                    existedTask.SupervisorObj = updateTask.SupervisorObj;
                }
                if (updateTask.CoordinatorObj != null)
                {
                    existedTask.CoordinatorObj = updateTask.CoordinatorObj;
                }
                if (updateTask.AssigneeObj != null)
                {
                    existedTask.AssigneeObj = updateTask.AssigneeObj;
                }

                // The whole template is saved, including its other tasks, as they were loaded.
                var res = await _projectTemplateService.SaveAsync(appId, templateUpdate, user);

                _loggingService.TrackEvent(appId, user, "ProjectManagement", ActionEvent.UPDATE, "ProjectTemplate", res.Id.ToString(), "UpdateProjectTemplate[" + res.Name + "]");

                var t = res.TasksObj.FirstOrDefault(x => x.Id == taskId);
                return await ConvertFromEntity(t, user);
            });
        }

        [HttpPut("{id}/tasks")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Update(Guid id, [FromBody] List<TaskBaseModel> model)
        {
            // This overload replaces the template's entire task list with the body. An empty list
            // leaves the template with no tasks.
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? appId) =>
            {
                var applicationId = appId ?? user.ApplicationId;
                var templateUpdate = await _projectTemplateService.FindAsync(applicationId, id);

                if (templateUpdate == null)
                {
                    // A missing template is reported here with the "TaskNotFound" message.
                    throw new ArgumentException("TaskNotFound");
                }

                // The route id is set on the loaded entity before it is saved again.
                templateUpdate.Id = id;

                // The factory converts the whole list at once. Tasks left out of the body are
                // dropped, and the template's other fields are kept from the stored entity.
                templateUpdate.TasksObj = (await _taskModelFactory.ConvertToPmTask(model)).ToList();
                var res = await _projectTemplateService.SaveAsync(applicationId, templateUpdate, user);

                _loggingService.TrackEvent(applicationId, user, "ProjectManagement", ActionEvent.UPDATE, "ProjectTemplate", res.Id.ToString(), "UpdateProjectTemplate[" + res.Name + "]");

                return (await res.TasksObj.SelectAsync(x => ConvertFromEntity(x, user))).ToList();
            });
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseDelete), StatusCodes.Status200OK)]
        public async Task<IActionResult> Delete(Guid id)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // The template is looked up before deleting so that a missing id gives a not-found
                // error instead of reaching the delete.
                var template = await _projectTemplateService.FindAsync(appId, id);
                if (template == null)
                {
                    throw new ArgumentException("TaskNotFound");
                }

                // The service returns the deleted entity, and its id and name feed both the audit
                // event and the delete response.
                var deleteRes = await _projectTemplateService.DeleteAsync(appId, id);

                _loggingService.TrackEvent(appId, user, "ProjectManagement", ActionEvent.DELETE, "ProjectTemplate", deleteRes.Id.ToString(), "DeleteProjectTemplate[" + deleteRes.Name + "]");

                return ResponseUtils.CreateResponseDelete(deleteRes.Id, deleteRes.Name);
            });
        }

        [HttpPost("delete-many")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseDeleteMulti), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeleteMany([FromBody] Guid[] deleteIds)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? appId) =>
            {
                var applicationId = appId ?? user.ApplicationId;
                // There is no per-id existence check. Only the entities the service returns are
                // logged and reported, so ids it does not delete are left out of the response.
                var deletedTemplates = await _projectTemplateService.DeleteManyAsync(applicationId, deleteIds);

                foreach (var item in deletedTemplates)
                {
                    // One audit event is recorded for each deleted template.
                    _loggingService.TrackEvent(applicationId, user, "ProjectManagement", ActionEvent.DELETE, "ProjectTemplate", item.Id.ToString(), "DeleteProjectTemplate[" + item.Name + "]");
                }

                // The response lists the ids of the deleted templates only.
                return ResponseUtils.CreateReponseDeleteMulti(deletedTemplates.Select(x => x.Id));
            });
        }

        [HttpPost("{id}/clone")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Clone(Guid id, [FromBody] TaskTemplateRequestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser user, Guid? appId) =>
            {
                var applicationId = appId ?? user.ApplicationId;

                // Copying is left to the service, which receives the source id, the request model
                // and the acting user. Its result is returned without the view-model factory.
                var res = await _projectTemplateService.CloneAsync(applicationId, id, model, user);

                // The clone is logged as a creation under the new template's id and name.
                _loggingService.TrackEvent(applicationId, user, "ProjectManagement", ActionEvent.CREATE, "ProjectTemplate", res.Id.ToString(), "CreateProjectTemplate[" + res.Name + "]");

                return res;
            });
        }

        /// <summary>
        /// The leading slash makes the route absolute, for example
        /// v1.0/tasks/{taskId}/export-template, outside the controller's Template prefix.
        /// </summary>
        [HttpPost("/v{api-version:apiVersion}/tasks/{taskId}/export-template")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ExportTemplate(Guid taskId, [FromBody] TaskTemplateResquestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;
                // The request model is mapped onto a ProjectTemplate entity. The service then
                // fills it from the task named in the route.
                var templateModel = AutoMapperUtils.AutoMap<TaskTemplateResquestModel, ProjectTemplate>(model);
                var template = await _projectTemplateService.ExportTemplate(applicationId, taskId, templateModel, actor);
                return await _templateModelFactory.Create(template);
            });
        }

        [HttpPost("/v{api-version:apiVersion}/tasks/{taskId}/export-task-template")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ExportTaskTemplate(Guid taskId, [FromBody] TaskTemplateResquestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;
                // Same flow as ExportTemplate, but through the service's ExportTaskTemplate.
                var templateModel = AutoMapperUtils.AutoMap<TaskTemplateResquestModel, ProjectTemplate>(model);
                var template = await _projectTemplateService.ExportTaskTemplate(applicationId, taskId, templateModel, actor);
                return await _templateModelFactory.Create(template);
            });
        }

        [HttpPost("/v{api-version:apiVersion}/tasks/{taskId}/export-children-tasks-template")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseObject<TemplateViewModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ExportChildrenTemplate(Guid taskId, [FromBody] TaskTemplateResquestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;
                var templateModel = AutoMapperUtils.AutoMap<TaskTemplateResquestModel, ProjectTemplate>(model);
                // Same flow again, but through the service's ExportChilrenToTemplate.
                var template = await _projectTemplateService.ExportChilrenToTemplate(applicationId, taskId, templateModel, actor);
                return await _templateModelFactory.Create(template);
            });
        }

        [HttpPost("/v{api-version:apiVersion}/projects/{projectId}/import-template")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ImportFromTemplate(Guid projectId, [FromBody] ImportTaskRequestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;

                // The project id is passed as the target of the import. The service's result is
                // returned unchanged.
                var task = await _projectTemplateService.ImportFromTemplate(applicationId, projectId, model, actor);

                return task;
            });
        }

        [HttpPost("/v{api-version:apiVersion}/tasks/{parentTaskId}/import-template")]
        [ProducesResponseType(typeof(GALREVAN.Framework.ApiUtils.Responses.ResponseList<TemplateTaskModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ImportFromTemplateToTask(Guid parentTaskId, [FromBody] ImportTaskRequestModel model)
        {
            return await ExecuteFunction(async (GALREVAN.Framework.Business.RequestUser actor, Guid? appId) =>
            {
                var applicationId = appId ?? actor.ApplicationId;

                // Calls the same service method as the project import, but passes the parent task
                // id in that position.
                var task = await _projectTemplateService.ImportFromTemplate(applicationId, parentTaskId, model, actor);

                return task;
            });
        }

        /// <summary>
        /// Builds the template task model for any task-returning action. The factory creates the
        /// model, and then all six permission flags are set to true for every task no matter who
        /// the actor is. The actor is passed in but not read here.
        /// </summary>
        private async Task<TemplateTaskModel> ConvertFromEntity(PmTask task, GALREVAN.Framework.Business.RequestUser actor)
        {
            var ret = await _taskModelFactory.CreateTemplate(task);
            ret.AllowToModify = true;
            ret.AllowToChangeStatus = true;
            ret.AllowToView = true;
            ret.AllowToModifyCoordinator = true;
            ret.AllowToModifyToDate = true;
            ret.AllowToCreateSubTasks = true;

            return ret;
        }
    }
}
