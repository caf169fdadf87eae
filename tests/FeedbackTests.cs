/*
 * Drives the feedback endpoints over HTTP. xUnit gives all tests of the class one ApiFactory, and
 * so one database. Each test makes its own Caller, whose new application keeps other tests' rows
 * out of its lists. The tests cover creation, partial update, not-found answers, the list filters
 * with sorting and paging, and single and bulk delete.
 */
using System.Net;
using System.Text.Json;

namespace BaseService.Tests
{
    public class FeedbackTests : IClassFixture<ApiFactory>
    {
        private const string Url = "/v1.0/feedback";
        private readonly ApiFactory _factory;

        public FeedbackTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Create_RecordsTheCallerAndDate_AndRejectsAnOverlongType()
        {
            var caller = new Caller(_factory);

            var id = await caller.CreateAsync(Url, new { feedbackName = "Slow", feedbackType = "Bug", status = 1 });

            var item = await caller.DataAsync(HttpMethod.Get, $"{Url}/{id}");
            Assert.Equal("Slow", item.GetProperty("feedbackName").GetString());
            Assert.Equal("ann", item.GetProperty("username").GetString());
            Assert.Equal("Ann Lee", item.GetProperty("userFullname").GetString());
            // CreatedOnDate comes from the server's UTC clock, so a minute of slack covers the
            // time the requests take.
            Assert.True(DateTime.UtcNow - item.GetProperty("createdOnDate").GetDateTime() < TimeSpan.FromMinutes(1));
            // The test expects this type to be refused with 400. The single listed row afterwards
            // shows that the refused post stored nothing.
            var (status, _) = await caller.SendAsync(HttpMethod.Post, Url, new { feedbackType = "ElevenChars" });
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Single(await caller.ListAsync(Url, "id"));
        }

        [Fact]
        public async Task Update_ChangesTheItem()
        {
            var caller = new Caller(_factory);
            var id = await caller.CreateAsync(Url, new { feedbackName = "Slow", subject = "Page", status = 0 });

            // Only content and status are sent. The test then expects the members left out, such
            // as subject, to keep their stored values.
            await caller.DataAsync(HttpMethod.Put, $"{Url}/{id}", new { content = "Loads in 9 s", status = 2 });

            var item = await caller.DataAsync(HttpMethod.Get, $"{Url}/{id}");
            Assert.Equal("Page", item.GetProperty("subject").GetString());
            Assert.Equal("Loads in 9 s", item.GetProperty("content").GetString());
            Assert.Equal(2, item.GetProperty("status").GetInt32());
        }

        [Fact]
        public async Task UpdateAndDelete_UnknownId_AnswerFeedbackNotFound()
        {
            var caller = new Caller(_factory);
            foreach (var method in new[] { HttpMethod.Put, HttpMethod.Delete })
            {
                var (status, body) = await caller.SendAsync(method, $"{Url}/{Guid.NewGuid()}", new { status = 1 });
                Assert.Equal(HttpStatusCode.BadRequest, status);
                Assert.Equal("FeedbackNotFound", body.GetProperty("message").GetString());
            }
        }

        [Fact]
        public async Task GetAll_MatchesEachGivenFilter_BoundsDates_SortsAndPages()
        {
            var caller = new Caller(_factory);
            await caller.CreateAsync(Url, new { feedbackName = "A", feedbackType = "Bug", category = "App", objectId = "1", status = 1 });
            await caller.CreateAsync(Url, new { feedbackName = "B", feedbackType = "Bug", category = "Web", objectId = "2", status = 0 });
            await caller.CreateAsync(Url, new { feedbackName = "C", feedbackType = "Idea", category = "App", objectId = "1", status = 0 });
            // Taken after the three creations, so every CreatedOnDate is at most now. The window
            // now-1h to now+1h holds all three, a FromDate of now+1h holds none, and a ToDate of
            // now-1h holds none.
            var now = DateTime.UtcNow;

            Assert.Equal(new[] { "C", "B", "A" }, await caller.ListAsync($"{Url}?sort=FeedbackName desc", "feedbackName"));
            Assert.Equal(new[] { "A", "B" }, await caller.ListAsync($"{Url}?feedbackType=Bug&sort=FeedbackName", "feedbackName"));
            Assert.Equal(new[] { "B" }, await caller.ListAsync($"{Url}?category=Web", "feedbackName"));
            // objectId 1 matches A and C, and status 0 then leaves only C, as the filters combine
            // with AND.
            Assert.Equal(new[] { "C" }, await caller.ListAsync($"{Url}?objectId=1&status=0", "feedbackName"));
            // Sorted by name to A, B, C, page 2 of size 1 skips (2 - 1) * 1 = 1 item and returns
            // B.
            Assert.Equal(new[] { "B" }, await caller.ListAsync($"{Url}?sort=FeedbackName&page=2&size=1", "feedbackName"));
            Assert.Equal(3, (await caller.ListAsync($"{Url}?fromDate={now.AddHours(-1):O}&toDate={now.AddHours(1):O}", "id")).Length);
            Assert.Empty(await caller.ListAsync($"{Url}?fromDate={now.AddHours(1):O}", "id"));
            Assert.Empty(await caller.ListAsync($"{Url}?toDate={now.AddHours(-1):O}", "id"));
        }

        [Fact]
        public async Task Delete_RemovesTheItem_AndReturnsIt()
        {
            var caller = new Caller(_factory);
            var id = await caller.CreateAsync(Url, new { feedbackName = "Slow" });

            Assert.Equal(id, (await caller.DataAsync(HttpMethod.Delete, $"{Url}/{id}")).GetProperty("id").GetGuid());
            // Reading a deleted id still answers 200, with null data, because the lookup finds no
            // row.
            Assert.Equal(JsonValueKind.Null, (await caller.DataAsync(HttpMethod.Get, $"{Url}/{id}")).ValueKind);
        }

        [Fact]
        public async Task DeleteMany_RemovesTheGivenItems()
        {
            var caller = new Caller(_factory);
            var a = await caller.CreateAsync(Url, new { feedbackName = "A" });
            var b = await caller.CreateAsync(Url, new { feedbackName = "B" });
            await caller.CreateAsync(Url, new { feedbackName = "C" });

            // Both ids are removed in one call that answers true. Only the third item is left.
            Assert.True((await caller.DataAsync(HttpMethod.Post, $"{Url}/delete/many", new[] { a, b })).GetBoolean());
            Assert.Equal(new[] { "C" }, await caller.ListAsync(Url, "feedbackName"));
        }
    }
}
