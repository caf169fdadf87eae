/*
 * Integration tests that drive the customer-group HTTP endpoints through a shared ApiFactory
 * fixture. Each test makes its own Caller, creates groups by POST, then checks the JSON the API
 * returns: stored fields, name-length validation, detaching and deactivating on update, not-found
 * errors, sorting and paging of children, and single and bulk deletion. The assertions rely on
 * each Caller seeing only the groups it created itself, even though all tests share one factory.
 */
using System.Net;
using System.Text.Json;

namespace BaseService.Tests
{
    public class ResCustomerGroupTests : IClassFixture<ApiFactory>
    {
        private const string Url = "/v1.0/res-customer-group";
        private readonly ApiFactory _factory;

        public ResCustomerGroupTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Create_StoresTheGroup_AndRejectsAnOverlongName()
        {
            // A fresh Caller keeps the single-item list check below independent of groups other
            // tests created.
            var caller = new Caller(_factory);
            var companyId = Guid.NewGuid();

            var id = await caller.CreateAsync(Url, new { name = "Retail", active = true, companyId });

            var group = await caller.DataAsync(HttpMethod.Get, $"{Url}/{id}");
            Assert.Equal("Retail", group.GetProperty("name").GetString());
            Assert.True(group.GetProperty("active").GetBoolean());
            Assert.Equal(companyId, group.GetProperty("companyId").GetGuid());
            // A 1025-character name must be rejected with 400.
            var (status, _) = await caller.SendAsync(HttpMethod.Post, Url, new { name = new string('x', 1025) });
            Assert.Equal(HttpStatusCode.BadRequest, status);
            // The list still holds only "Retail", so the rejected request stored nothing.
            Assert.Single(await caller.ListAsync(Url, "name"));
        }

        [Fact]
        public async Task Update_WithoutParentOrActive_DetachesAndDeactivates()
        {
            var caller = new Caller(_factory);
            var parent = await caller.CreateAsync(Url, new { name = "Retail", active = true });
            var child = await caller.CreateAsync(Url, new { name = "Shops", active = true, parentId = parent });

            // The PUT sends only a name, and the test expects the omitted parentId and active
            // fields to reset to null and false rather than keep their old values.
            var updated = await caller.DataAsync(HttpMethod.Put, $"{Url}/{child}", new { name = "Small shops" });

            Assert.Equal(JsonValueKind.Null, updated.GetProperty("parentId").ValueKind);
            Assert.False(updated.GetProperty("active").GetBoolean());
            // Once the child is detached, filtering by the old parent returns no children.
            Assert.Empty(await caller.ListAsync($"{Url}?parentId={parent}", "name"));
            Assert.Equal("Small shops", (await caller.DataAsync(HttpMethod.Get, $"{Url}/{child}")).GetProperty("name").GetString());
        }

        [Fact]
        public async Task UpdateAndDelete_UnknownId_AnswerResCustomerGroupNotFound()
        {
            var caller = new Caller(_factory);
            // The group is created by a separate Caller, so this caller must treat its id as
            // unknown for both PUT and DELETE.
            var other = await new Caller(_factory).CreateAsync(Url, new { name = "Elsewhere" });
            foreach (var method in new[] { HttpMethod.Put, HttpMethod.Delete })
            {
                var (status, body) = await caller.SendAsync(method, $"{Url}/{other}", new { name = "X" });
                Assert.Equal(HttpStatusCode.BadRequest, status);
                Assert.Equal("ResCustomerGroupNotFound", body.GetProperty("message").GetString());
            }
        }

        [Fact]
        public async Task GetAllAndFilter_ListTheChildren_SortedAndPaged()
        {
            var caller = new Caller(_factory);
            var parent = await caller.CreateAsync(Url, new { name = "Retail" });
            // Creating the children out of order means the sort is actually exercised.
            foreach (var name in new[] { "B", "C", "A" })
            {
                await caller.CreateAsync(Url, new { name, parentId = parent });
            }

            // Four means the parent plus its three children.
            Assert.Equal(4, (await caller.ListAsync(Url, "name")).Length);
            Assert.Equal(new[] { "C", "B", "A" }, await caller.ListAsync($"{Url}?parentId={parent}&sort=Name desc", "name"));
            // Sorted ascending, the children are A, B, C; with size 2, page 1 holds A and B and
            // page 2 holds only C.
            var query = $"?parentId={parent}&sort=Name&page=2&size=2";
            Assert.Equal(new[] { "C" }, await caller.ListAsync(Url + query, "name"));
            // The filter route must return the same JSON as the plain list route for the same
            // query.
            Assert.Equal((await caller.DataAsync(HttpMethod.Get, Url + query)).ToString(),
                (await caller.DataAsync(HttpMethod.Get, $"{Url}/filter{query}")).ToString());
        }

        [Fact]
        public async Task Delete_RemovesTheGroup_AndReturnsIt()
        {
            var caller = new Caller(_factory);
            var id = await caller.CreateAsync(Url, new { name = "Retail" });

            Assert.Equal(id, (await caller.DataAsync(HttpMethod.Delete, $"{Url}/{id}")).GetProperty("id").GetGuid());
            Assert.Empty(await caller.ListAsync(Url, "name"));
        }

        [Fact]
        public async Task DeleteMany_RemovesTheGivenGroups()
        {
            var caller = new Caller(_factory);
            var a = await caller.CreateAsync(Url, new { name = "A" });
            var b = await caller.CreateAsync(Url, new { name = "B" });
            await caller.CreateAsync(Url, new { name = "C" });

            // The body is a JSON array of ids, and the answer is true; C is not in the array, so
            // it stays.
            Assert.True((await caller.DataAsync(HttpMethod.Post, $"{Url}/delete/many", new[] { a, b })).GetBoolean());
            Assert.Equal(new[] { "C" }, await caller.ListAsync(Url, "name"));
        }
    }
}
