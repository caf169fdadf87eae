/*
 * Builds the web host. It registers controllers, API versioning, a SQLite context from the
 * BaseService connection string, and the services, one instance per request. It creates the schema
 * if needed, then serves.
 */
using GALREVAN.BaseService.Business;
using GALREVAN.Framework.ApiUtils.Utils;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddApiVersioning().AddMvc();
builder.Services.AddDbContext<BaseServiceDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("BaseService")));
builder.Services.AddSingleton<IHttpRequestHelper, HttpRequestHelper>();
builder.Services.AddScoped<IOrganizationService, OrganizationService>();
builder.Services.AddScoped<IResCustomerGroupService, ResCustomerGroupService>();
builder.Services.AddScoped<IFeedbackService, FeedbackService>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when the database has none. Existing tables are not
    // altered to follow changed entities.
    scope.ServiceProvider.GetRequiredService<BaseServiceDbContext>().Database.EnsureCreated();
}

app.MapControllers();
app.Run();
