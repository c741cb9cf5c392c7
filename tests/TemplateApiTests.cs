/*
 * Runs the template API in process against its own SQLite file and checks the JSON responses.
 * xUnit builds a fresh instance for each test, so every test gets a new database, which the app's
 * startup creates and Dispose deletes. Requests carry the application id in a header. Data expects
 * status 200 and returns the data field, while AssertError expects 400 and a given message.
 * Templates made by CreateTemplate hold a parent task and a child that names the parent by id.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace GALREVAN.ProjectManagement.Tests
{
    public class TemplateApiTests : IDisposable
    {
        /// <summary>
        /// Fixed ids let the child in the template request name its parent.
        /// </summary>
        private const string ParentTaskId = "aaaaaaaa-0000-0000-0000-000000000001";
        private const string ChildTaskId = "aaaaaaaa-0000-0000-0000-000000000002";
        private const string ProjectId = "cccccccc-0000-0000-0000-00000000000a";
        private readonly string _database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;

        public TemplateApiTests()
        {
            // Pooling=False lets SQLite connections close when the host is disposed, so the file
            // can be deleted afterwards.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseSetting("ConnectionStrings:Default", "Data Source=" + _database + ";Pooling=False"));
            _client = _factory.CreateClient();
            // HttpRequestHelper reads the application id from this header; without it, the id
            // parses to Guid.Empty.
            _client.DefaultRequestHeaders.Add("X-Application-Id", "11111111-1111-1111-1111-111111111111");
        }

        public void Dispose()
        {
            _factory.Dispose();
            File.Delete(_database);
        }

        private async Task<(HttpStatusCode Status, JsonElement Body)> Send(HttpMethod method, string url, object body = null)
        {
            var response = await _client.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) });
            // Every response is read as JSON, including errors, which ApiControllerBase wraps with
            // a code and a message.
            return (response.StatusCode, await response.Content.ReadFromJsonAsync<JsonElement>());
        }

        private async Task<JsonElement> Data(HttpMethod method, string url, object body = null)
        {
            var (status, json) = await Send(method, url, body);
            Assert.Equal(HttpStatusCode.OK, status);
            return json.GetProperty("data");
        }

        private async Task AssertError(string message, HttpMethod method, string url, object body = null)
        {
            var (status, json) = await Send(method, url, body);
            Assert.Equal(HttpStatusCode.BadRequest, status);
            // ApiControllerBase turns any exception into a 400 carrying the exception's message,
            // so this checks which error was thrown.
            Assert.Equal(message, json.GetProperty("message").GetString());
        }

        private async Task<string> CreateTemplate(string code, string name)
        {
            var tasks = new object[] { new { id = ParentTaskId, name = "Design" }, new { id = ChildTaskId, parentId = ParentTaskId, name = "Mockups" } };
            var data = await Data(HttpMethod.Post, "/v1/Template", new { code, name, description = "d", templateContentObj = tasks });
            return data.GetProperty("id").GetString();
        }

        private static string[] Names(JsonElement tasks)
        {
            return tasks.EnumerateArray().Select(x => x.GetProperty("name").GetString()).ToArray();
        }

        [Fact]
        public async Task CreateGetAndFindByCode()
        {
            var id = await CreateTemplate("T1", "Website");

            var created = await Data(HttpMethod.Get, "/v1/Template/" + id);
            Assert.Equal("Website", created.GetProperty("name").GetString());
            Assert.Equal(new[] { "Design", "Mockups" }, Names(created.GetProperty("templateContentObj")));
            // The test expects the version to be accepted when written as v1.0 as well.
            var byCode = await Data(HttpMethod.Get, "/v1.0/Template/bycode/T1");
            Assert.Equal(id, byCode.GetProperty("id").GetString());
        }

        [Fact]
        public async Task ListPagesSortsFiltersAndScopesToTheApplication()
        {
            await CreateTemplate("A1", "Alpha");
            await CreateTemplate("B1", "Beta");
            await CreateTemplate("C1", "Gamma");

            // Sorted by name descending, the order is Gamma, Beta, Alpha. Page 2 of size 1 skips
            // one item, leaving Beta, while totalCount still counts all three.
            var page = await Data(HttpMethod.Get, "/v1/Template?page=2&size=1&sort=-name");
            Assert.Equal(3, page.GetProperty("totalCount").GetInt32());
            Assert.Equal(new[] { "Beta" }, Names(page.GetProperty("items")));
            // The filter is JSON; "C1" matches only Gamma's code, and a filter that is not JSON
            // must give 400.
            var filtered = await Data(HttpMethod.Get, "/v1/Template?filter=" + Uri.EscapeDataString("{\"fullTextSearch\":\"C1\"}"));
            Assert.Equal(new[] { "Gamma" }, Names(filtered.GetProperty("items")));
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, "/v1/Template?filter=notjson")).Status);

            // Without the header, the user's application id is Guid.Empty and the list is expected
            // to be empty. An applicationId query value, which ApiControllerBase reads, brings all
            // three templates back.
            _client.DefaultRequestHeaders.Remove("X-Application-Id");
            Assert.Equal(0, (await Data(HttpMethod.Get, "/v1/Template")).GetProperty("totalCount").GetInt32());
            Assert.Equal(3, (await Data(HttpMethod.Get, "/v1/Template?applicationId=11111111-1111-1111-1111-111111111111")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task UpdateTemplateAndReplaceAllTasks()
        {
            var id = await CreateTemplate("T1", "Website");

            // Replacing the template replaces its whole task list, and the new task is expected to
            // allow modification.
            var updated = await Data(HttpMethod.Put, "/v1/Template/" + id, new { code = "T2", name = "Shop", templateContentObj = new[] { new { name = "Build" } } });
            Assert.Equal("Shop", updated.GetProperty("name").GetString());
            Assert.Equal(new[] { "Build" }, Names(updated.GetProperty("templateContentObj")));
            Assert.True(updated.GetProperty("templateContentObj")[0].GetProperty("allowToModify").GetBoolean());
            // The tasks endpoint replaces only the list; the later read shows that the code from
            // the first update was kept.
            var tasks = await Data(HttpMethod.Put, "/v1/Template/" + id + "/tasks", new[] { new { name = "Plan" }, new { name = "Ship" } });
            Assert.Equal(new[] { "Plan", "Ship" }, Names(tasks));
            Assert.Equal("T2", (await Data(HttpMethod.Get, "/v1/Template/" + id)).GetProperty("code").GetString());
        }

        [Fact]
        public async Task ReadAddReplaceAndPatchTasks()
        {
            var id = await CreateTemplate("T1", "Website");
            var tasksUrl = "/v1/Template/" + id + "/tasks";

            Assert.Equal(new[] { "Design", "Mockups" }, Names(await Data(HttpMethod.Get, tasksUrl)));
            // Reading the child task is expected to list the parent first and then the child.
            Assert.Equal(new[] { "Design", "Mockups" }, Names(await Data(HttpMethod.Get, tasksUrl + "/" + ChildTaskId)));
            var added = await Data(HttpMethod.Post, tasksUrl, new { name = "Build" });
            // An added task goes to the end and gets a new, non-empty id; posting an id already in
            // the list gives TaskExist.
            Assert.Equal(new[] { "Design", "Mockups", "Build" }, Names(added));
            Assert.NotEqual(Guid.Empty, added[2].GetProperty("id").GetGuid());
            await AssertError("TaskExist", HttpMethod.Post, tasksUrl, new { id = ChildTaskId, name = "Again" });

            // A full replace keeps the task's id and takes the new fields.
            var replaced = await Data(HttpMethod.Put, tasksUrl + "/" + ChildTaskId, new { name = "Wireframes", code = "W", description = "first" });
            Assert.Equal(ChildTaskId, replaced.GetProperty("id").GetString());
            Assert.Equal("Wireframes", replaced.GetProperty("name").GetString());
            await AssertError("TaskNotFound", HttpMethod.Put, tasksUrl + "/" + Guid.NewGuid(), new { name = "x" });

            // The patch sends a blank name, so the name and the unsent code are expected to stay.
            // The description changes, and status 2, which is Done, is stored.
            var patched = await Data(HttpMethod.Patch, tasksUrl + "/" + ChildTaskId, new { name = " ", description = "second", statusObj = 2 });
            Assert.Equal("Wireframes", patched.GetProperty("name").GetString());
            Assert.Equal("W", patched.GetProperty("code").GetString());
            Assert.Equal("second", patched.GetProperty("description").GetString());
            Assert.Equal(2, patched.GetProperty("statusObj").GetInt32());
            // After the replace and the patch, the edited task is listed last.
            Assert.Equal(new[] { "Design", "Build", "Wireframes" }, Names(await Data(HttpMethod.Get, tasksUrl)));
        }

        [Fact]
        public async Task DeleteOneAndMany()
        {
            var first = await CreateTemplate("T1", "Website");
            var second = await CreateTemplate("T2", "Shop");
            var third = await CreateTemplate("T3", "Blog");

            var deleted = await Data(HttpMethod.Delete, "/v1/Template/" + first);
            Assert.Equal("Website", deleted.GetProperty("name").GetString());
            await AssertError("TaskNotFound", HttpMethod.Delete, "/v1/Template/" + first);
            // The deleted ids come back in no fixed order, so both sides are sorted before
            // comparing; no template remains afterwards.
            var many = await Data(HttpMethod.Post, "/v1/Template/delete-many", new[] { second, third });
            Assert.Equal(new[] { second, third }.OrderBy(x => x), many.EnumerateArray().Select(x => x.GetString()).OrderBy(x => x));
            Assert.Equal(0, (await Data(HttpMethod.Get, "/v1/Template")).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task CloneCopiesTheTasks()
        {
            var id = await CreateTemplate("T1", "Website");

            // The clone request has no id, so a new one is made; the result shows the entity's
            // tasksObj, copied from the source.
            var clone = await Data(HttpMethod.Post, "/v1/Template/" + id + "/clone", new { code = "C1", name = "Copy", description = "c" });
            Assert.NotEqual(id, clone.GetProperty("id").GetString());
            Assert.Equal("C1", clone.GetProperty("code").GetString());
            Assert.Equal(new[] { "Design", "Mockups" }, Names(clone.GetProperty("tasksObj")));
            // An unknown source gives TemplateNotFound, the message CloneAsync throws.
            await AssertError("TemplateNotFound", HttpMethod.Post, "/v1/Template/" + Guid.NewGuid() + "/clone", new { code = "C2" });
        }

        [Fact]
        public async Task UnknownTemplateIsRefused()
        {
            var unknown = "/v1/Template/" + Guid.NewGuid();

            // Reading, replacing or listing the tasks of an unknown template all give
            // TemplateNotFound.
            await AssertError("TemplateNotFound", HttpMethod.Get, unknown);
            await AssertError("TemplateNotFound", HttpMethod.Put, unknown, new { code = "T1" });
            await AssertError("TemplateNotFound", HttpMethod.Get, unknown + "/tasks");
        }

        private async Task<JsonElement> ImportIntoProject()
        {
            var id = await CreateTemplate("T1", "Website");
            // When ImportFromTemplate finds no task with the given id, it uses that id as the
            // project and leaves top-level copies without a parent, which is what the next test
            // checks.
            return await Data(HttpMethod.Post, "/v1/projects/" + ProjectId + "/import-template", new { templateId = id });
        }

        [Fact]
        public async Task ImportIntoAProjectAndUnderATask()
        {
            var tasks = await ImportIntoProject();

            Assert.Equal(new[] { "Design", "Mockups" }, Names(tasks));
            var parent = tasks[0].GetProperty("id").GetString();
            // Copies get fresh ids, and the child's parentId points at the parent's copy rather
            // than at the template's id.
            Assert.NotEqual(ParentTaskId, parent);
            Assert.Equal(JsonValueKind.Null, tasks[0].GetProperty("parentId").ValueKind);
            Assert.Equal(parent, tasks[1].GetProperty("parentId").GetString());
            Assert.Equal(ProjectId, tasks[1].GetProperty("projectId").GetString());
            var template = (await Data(HttpMethod.Get, "/v1/Template/bycode/T1")).GetProperty("id").GetString();
            // Importing under the child copy makes the new top-level task its child, keeps the
            // inner link between the new copies, and takes the parent's project.
            var nested = await Data(HttpMethod.Post, "/v1/tasks/" + tasks[1].GetProperty("id").GetString() + "/import-template", new { templateId = template });
            Assert.Equal(tasks[1].GetProperty("id").GetString(), nested[0].GetProperty("parentId").GetString());
            Assert.Equal(nested[0].GetProperty("id").GetString(), nested[1].GetProperty("parentId").GetString());
            Assert.Equal(ProjectId, nested[0].GetProperty("projectId").GetString());
            await AssertError("TemplateNotFound", HttpMethod.Post, "/v1/projects/" + ProjectId + "/import-template", new { templateId = Guid.NewGuid() });
        }

        [Fact]
        public async Task ExportATaskWithItsSubtasksAloneOrItsSubtasks()
        {
            var tasks = await ImportIntoProject();
            var taskUrl = "/v1/tasks/" + tasks[0].GetProperty("id").GetString();

            // Only Design and Mockups exist in this project, so the whole export holds both, the
            // alone export holds just Design and the children export holds just Mockups.
            var whole = await Data(HttpMethod.Post, taskUrl + "/export-template", new { code = "E1", name = "Whole" });
            Assert.Equal("Whole", whole.GetProperty("name").GetString());
            Assert.Equal(new[] { "Design", "Mockups" }, Names(whole.GetProperty("templateContentObj")));
            var alone = await Data(HttpMethod.Post, taskUrl + "/export-task-template", new { code = "E2", name = "Alone" });
            Assert.Equal(new[] { "Design" }, Names(alone.GetProperty("templateContentObj")));
            var children = await Data(HttpMethod.Post, taskUrl + "/export-children-tasks-template", new { code = "E3", name = "Children" });
            Assert.Equal(new[] { "Mockups" }, Names(children.GetProperty("templateContentObj")));
            // An unknown task is expected to give TaskNotFound, the message FindTaskAsync throws.
            await AssertError("TaskNotFound", HttpMethod.Post, "/v1/tasks/" + Guid.NewGuid() + "/export-template", new { code = "E4" });
        }
    }
}
