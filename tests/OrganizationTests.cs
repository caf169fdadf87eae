/*
 * Drives the organisation endpoints over HTTP. Each test works in an application of its own unless
 * it shares one on purpose. Most cases check the tree data that SaveAsync keeps: IdPath, Path,
 * Level and HasChild after creating a unit under a parent, and after moving a unit with a child to
 * another parent and then to the root. Others check partial updates, list filters and paging, the
 * per-user list, application scoping and deletes.
 */
using System.Net;
using System.Text.Json;

namespace BaseService.Tests
{
    public class OrganizationTests : IClassFixture<ApiFactory>
    {
        private const string Url = "/v1.0/organization";
        private readonly ApiFactory _factory;

        public OrganizationTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Create_UnderParent_TakesParentPaths_AndParentHasChild()
        {
            var caller = new Caller(_factory);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ" });

            var unit = await caller.DataAsync(HttpMethod.Post, Url, new { name = "Branch", parentId = hq });

            // The child's IdPath is the parent's id then its own, and its Path is the names "Head"
            // and "Branch". Level is 1 + 1 = 2.
            Assert.Equal($"{hq}/{unit.GetProperty("id")}", unit.GetProperty("idPath").GetString());
            Assert.Equal("Head/Branch", unit.GetProperty("path").GetString());
            Assert.Equal(2, unit.GetProperty("level").GetInt32());
            // The parent's flag is set when the child is saved, so reading the parent again shows
            // it.
            Assert.True((await caller.DataAsync(HttpMethod.Get, $"{Url}/{hq}")).GetProperty("hasChild").GetBoolean());
        }

        [Fact]
        public async Task Update_NameAlone_ChangesThatUnitOnly()
        {
            var caller = new Caller(_factory);
            var first = await caller.CreateAsync(Url, new { name = "First", code = "F" });
            var second = await caller.CreateAsync(Url, new { name = "Second", code = "S" });

            // Only the name is sent. The code stays "S", and the list sorted by code gives F then
            // S, so "First", "Renamed".
            var updated = await caller.DataAsync(HttpMethod.Put, $"{Url}/{second}", new { name = "Renamed" });

            Assert.Equal(second, updated.GetProperty("id").GetGuid());
            Assert.Equal("S", updated.GetProperty("code").GetString());
            Assert.Equal(new[] { "First", "Renamed" }, await caller.ListAsync($"{Url}?sort=Code", "name"));
            Assert.Equal(first, (await caller.DataAsync(HttpMethod.Get, $"{Url}/bycode/F")).GetProperty("id").GetGuid());
        }

        [Fact]
        public async Task Update_MovingUnitWithChild_RepathsItsSubtree_AndBothParentsHasChild()
        {
            var caller = new Caller(_factory);
            var a = await caller.CreateAsync(Url, new { name = "A", code = "A" });
            var b = await caller.CreateAsync(Url, new { name = "B", code = "B" });
            var branch = await caller.CreateAsync(Url, new { name = "Branch", code = "BR", parentId = a });
            var team = await caller.CreateAsync(Url, new { name = "Team", code = "T", parentId = branch });

            // Before this call Branch has IdPath a/br and Level 2, and Team has a/br/t and Level
            // 3. After the move, Branch becomes b/br and Team becomes b/br/t, and Team keeps Level
            // 3 because the shift is 2 - 2 = 0.
            await caller.DataAsync(HttpMethod.Put, $"{Url}/{branch}", new { name = "Branch", parentId = b });

            Assert.Equal(new[] { "A", "B", "B/Branch", "B/Branch/Team" }, await caller.ListAsync($"{Url}?sort=Code", "path"));
            var moved = await caller.DataAsync(HttpMethod.Get, $"{Url}/{team}");
            Assert.Equal($"{b}/{branch}/{team}", moved.GetProperty("idPath").GetString());
            Assert.Equal(3, moved.GetProperty("level").GetInt32());
            // A loses its only child and turns false. B gains Branch, and Branch keeps Team.
            Assert.Equal(new[] { "False", "True", "True", "False" }, await caller.ListAsync($"{Url}?sort=Code", "hasChild"));

            // Moving to the root gives Branch Level 1, so Team shifts by 1 - 2 = -1 to Level 2,
            // and both paths lose the "B/" prefix. B's flag is recomputed to false.
            await caller.DataAsync(HttpMethod.Put, $"{Url}/{branch}", new { name = "Branch", parentId = (Guid?)null });

            Assert.Equal(new[] { "A", "B", "Branch", "Branch/Team" }, await caller.ListAsync($"{Url}?sort=Code", "path"));
            Assert.Equal(new[] { "1", "1", "1", "2" }, await caller.ListAsync($"{Url}?sort=Code", "level"));
            Assert.Equal(new[] { "False", "False", "True", "False" }, await caller.ListAsync($"{Url}?sort=Code", "hasChild"));
        }

        [Fact]
        public async Task UpdateAndDelete_UnknownId_AnswerOrganizationNotFound()
        {
            var caller = new Caller(_factory);
            foreach (var method in new[] { HttpMethod.Put, HttpMethod.Delete })
            {
                // Both an update and a delete of an id that does not exist are expected to answer
                // 400 with this message.
                var (status, body) = await caller.SendAsync(method, $"{Url}/{Guid.NewGuid()}", new { name = "X" });
                Assert.Equal(HttpStatusCode.BadRequest, status);
                Assert.Equal("OrganizationNotFound", body.GetProperty("message").GetString());
            }
        }

        [Fact]
        public async Task GetAll_FiltersByParentCodeAndType_SortsAndPages()
        {
            var caller = new Caller(_factory);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ", type = "Branch" });
            await caller.CreateAsync(Url, new { name = "North", code = "N", type = "Branch", parentId = hq });
            await caller.CreateAsync(Url, new { name = "South", code = "S", type = "Branch", parentId = hq });
            await caller.CreateAsync(Url, new { name = "Desk", code = "D", type = "Desk", parentId = hq });

            Assert.Equal(4, (await caller.ListAsync(Url, "code")).Length);
            // The children of HQ are N, S and D, and HQ itself is left out because it has no
            // parent. Sorted by code descending, they come as S, N, D.
            Assert.Equal(new[] { "S", "N", "D" }, await caller.ListAsync($"{Url}?parentCode=HQ&sort=Code desc", "code"));
            Assert.Equal(new[] { "N" }, await caller.ListAsync($"{Url}?parentCode=HQ&type=Branch&sort=Code&currentPage=1&pageSize=1", "code"));
            // The Branch units sorted by code are HQ, N, S. totalCount is taken before paging, so
            // it is 3, and page 2 of size 2 skips two and holds only S.
            var page = await caller.DataAsync(HttpMethod.Get, $"{Url}?type=Branch&sort=Code&currentPage=2&pageSize=2");
            Assert.Equal(3, page.GetProperty("totalCount").GetInt32());
            Assert.Equal("S", page.GetProperty("items")[0].GetProperty("code").GetString());
        }

        [Fact]
        public async Task GetFilter_ReadsTheQueryStringJson()
        {
            var caller = new Caller(_factory);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ" });
            await caller.CreateAsync(Url, new { name = "North", code = "N", type = "Branch", parentId = hq });
            await caller.CreateAsync(Url, new { name = "Desk", code = "D", type = "Desk", parentId = hq });
            await caller.CreateAsync(Url, new { name = "Other", code = "O", type = "Branch" });

            // The filter is sent as JSON in the queryString parameter. O is a Branch but not under
            // HQ, and D is under HQ but a Desk, so only N matches.
            var query = Uri.EscapeDataString("{\"ParentCode\":\"HQ\",\"Type\":\"Branch\"}");
            Assert.Equal(new[] { "N" }, await caller.ListAsync($"{Url}/filter?queryString={query}&sort=Code", "code"));
        }

        [Fact]
        public async Task GetAllByPermission_ListsTheCallersUnits()
        {
            var caller = new Caller(_factory);
            // This caller shares the application but has its own new user id.
            var other = new Caller(_factory, caller.ApplicationId);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ" });
            await caller.CreateAsync(Url, new { name = "Mine", code = "M", parentId = hq });
            await other.CreateAsync(Url, new { name = "Theirs", code = "T", parentId = hq });

            Assert.Equal(new[] { "HQ", "M" }, await caller.ListAsync($"{Url}/bypermission?sort=Code", "code"));
            // The per-user list holds only T, yet parentCode still finds HQ, which the other user
            // created, because the parent lookup spans the whole application.
            Assert.Equal(new[] { "T" }, await other.ListAsync($"{Url}/bypermission?parentCode=HQ", "code"));
        }

        [Fact]
        public async Task Units_AreSeenOnlyInTheirApplication()
        {
            var caller = new Caller(_factory);
            var stranger = new Caller(_factory);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ" });

            Assert.Equal("Head", (await caller.DataAsync(HttpMethod.Get, $"{Url}/bycode/HQ")).GetProperty("name").GetString());
            // Reads by id and by code find nothing outside the unit's application and answer null
            // data.
            Assert.Equal(JsonValueKind.Null, (await stranger.DataAsync(HttpMethod.Get, $"{Url}/{hq}")).ValueKind);
            Assert.Equal(JsonValueKind.Null, (await stranger.DataAsync(HttpMethod.Get, $"{Url}/bycode/HQ")).ValueKind);
            Assert.Empty(await stranger.ListAsync(Url, "code"));
        }

        [Fact]
        public async Task Delete_RemovesTheUnit_AndReturnsIt()
        {
            var caller = new Caller(_factory);
            var hq = await caller.CreateAsync(Url, new { name = "Head", code = "HQ" });

            // Delete answers the removed unit, and a later read gives null.
            Assert.Equal(hq, (await caller.DataAsync(HttpMethod.Delete, $"{Url}/{hq}")).GetProperty("id").GetGuid());
            Assert.Equal(JsonValueKind.Null, (await caller.DataAsync(HttpMethod.Get, $"{Url}/{hq}")).ValueKind);
        }

        [Fact]
        public async Task DeleteMany_RemovesTheGivenUnits()
        {
            var caller = new Caller(_factory);
            var a = await caller.CreateAsync(Url, new { name = "A", code = "A" });
            var b = await caller.CreateAsync(Url, new { name = "B", code = "B" });
            await caller.CreateAsync(Url, new { name = "C", code = "C" });

            // Only the unit not named in the ids remains.
            Assert.True((await caller.DataAsync(HttpMethod.Post, $"{Url}/delete/many", new[] { a, b })).GetBoolean());
            Assert.Equal(new[] { "C" }, await caller.ListAsync(Url, "code"));
        }
    }
}
