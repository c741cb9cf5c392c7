/*
 * Registers the API's services, creates the database if it is absent and serves the controllers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Logging;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.Entities;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.Services.AddApiVersioning();
// Queries return untracked entities, so the services' Update, Remove and AddRange calls attach
// whatever they save.
builder.Services.AddDbContext<ProjectManagementContext>(options => options
    .UseSqlite(builder.Configuration.GetConnectionString("Default"))
    .UseQueryTrackingBehavior(QueryTrackingBehavior.NoTracking));
// Scoped lifetimes give each request one context, shared by these services.
builder.Services.AddScoped<ITaskService, TaskService>();
builder.Services.AddScoped<IProjectTemplateService, ProjectTemplateService>();
builder.Services.AddScoped<ITemplateModelFactory, TemplateModelFactory>();
builder.Services.AddScoped<ITaskModelFactory, TaskModelFactory>();
builder.Services.AddScoped<IPermissionValidator, PermissionValidator>();
builder.Services.AddScoped<ILoggingService, LoggingService>();
builder.Services.AddScoped<IHttpRequestHelper, HttpRequestHelper>();

var app = builder.Build();
// The context is scoped, so a scope is opened to resolve it at startup. EnsureCreated builds the
// schema only for a new database and never alters an existing one.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<ProjectManagementContext>().Database.EnsureCreated();
}
app.MapControllers();
app.Run();
