using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace BaseService.Tests
{
    /// <summary>
    /// The program itself, through its whole pipeline, on a database file of its own.
    /// </summary>
    public class ApiFactory : WebApplicationFactory<Program>
    {
        private readonly string _database = Path.GetTempFileName();

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:BaseService", $"Data Source={_database}");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            File.Delete(_database);
        }
    }

    /// <summary>
    /// A caller that sends the sign-in headers; each new one works in an application of its own
    /// unless it is given one, so tests do not see each other's rows.
    /// </summary>
    public class Caller
    {
        private readonly HttpClient _client;

        public Caller(ApiFactory factory, Guid? applicationId = null, Guid? userId = null)
        {
            ApplicationId = applicationId ?? Guid.NewGuid();
            _client = factory.CreateClient();
            _client.DefaultRequestHeaders.Add("X-Application-Id", ApplicationId.ToString());
            _client.DefaultRequestHeaders.Add("X-User-Id", (userId ?? Guid.NewGuid()).ToString());
            _client.DefaultRequestHeaders.Add("X-User-Name", "ann");
            _client.DefaultRequestHeaders.Add("X-Full-Name", "Ann Lee");
        }

        public Guid ApplicationId { get; }

        public async Task<(HttpStatusCode Status, JsonElement Body)> SendAsync(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) };
            var response = await _client.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadFromJsonAsync<JsonElement>());
        }

        /// <summary>
        /// Sends the request, expects 200 and returns the answer's data.
        /// </summary>
        public async Task<JsonElement> DataAsync(HttpMethod method, string url, object body = null)
        {
            var (status, json) = await SendAsync(method, url, body);
            Assert.True(status == HttpStatusCode.OK, json.ToString());
            return json.GetProperty("data");
        }

        public async Task<Guid> CreateAsync(string url, object body)
        {
            return (await DataAsync(HttpMethod.Post, url, body)).GetProperty("id").GetGuid();
        }

        /// <summary>
        /// The values of one member of every item on a list's page, in order.
        /// </summary>
        public async Task<string[]> ListAsync(string url, string member)
        {
            var page = await DataAsync(HttpMethod.Get, url);
            return page.GetProperty("items").EnumerateArray().Select(x => x.GetProperty(member).ToString()).ToArray();
        }
    }
}
