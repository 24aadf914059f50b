// Example host: does the CMS host's part for the audit-logging module, and no more.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms;
using QuaraNo.Cms.AuditLogging;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Serialization;
using QuaraNo.Common.MessageBroker;
using QuaraNo.Orm.Entities;

// Configuration, service registrations and the model binder provider have to be in place before
// Build; Program is also the entry point that the tests' WebApplicationFactory starts.
var builder = WebApplication.CreateBuilder(args);

// The tests set ConnectionStrings:AuditLog to a temporary file, so each factory gets its own
// database; without that setting, audit.db in the working directory is used.
EntityHelper.ConnectionString = builder.Configuration.GetConnectionString("AuditLog") ?? "Data Source=audit.db";
using (var connection = new SqliteConnection(EntityHelper.ConnectionString))
{
    connection.Open();
    using var command = connection.CreateCommand();
    // The schema script is read from the output directory and run as a whole on every start; if
    // the file is missing, ReadAllText throws and the host never starts.
    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cms_audit_log.sql"));
    command.ExecuteNonQuery();
}

builder.Services.AddSingleton<CmsSerializationHelper>();
builder.Services.AddSingleton<CmsAuditLoggingModelBinder>();
builder.Services.AddSingleton<IMessageBroker, InProcessMessageBroker>();
builder.Services.AddSingleton<CmsAuditLoggingListener>();
builder.Services.AddScoped<AuditLog>();
builder.Services.AddScoped<CmsRequestLogger, CmsAuditLoggingRequestLogger>();
// Index 0 puts the audit provider ahead of the built-in providers, so MVC asks it first for every
// parameter.
builder.Services.AddControllers(options => options.ModelBinderProviders.Insert(0, new CmsAuditLoggingModelBinderProvider()));

var app = builder.Build();
// The listener subscribes to the broker once the application has started.
app.Services.GetRequiredService<CmsAuditLoggingListener>();
// The request logger is registered as scoped, so the startup cleanup resolves it in its own scope,
// which is then disposed.
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<CmsRequestLogger>().CleanupLogs(new CmsRequestContext());

// Registered before the session step, so the session step and the controllers run inside this
// middleware.
app.UseMiddleware<CmsAuditLoggingMiddleware>();
// The host's session step: a request naming a session (and its account) in its headers gets a stand-in session.
app.Use(async (context, next) =>
{
    // A missing or non-numeric X-Session-Id leaves the logger without session details: "12" gives
    // session 12, "abc" is skipped.
    if (uint.TryParse(context.Request.Headers["X-Session-Id"], out var sessionId))
    {
        // A missing or non-numeric X-Account-Id still records the session, with a null account.
        var account = uint.TryParse(context.Request.Headers["X-Account-Id"], out var accountId) ? new Account { Id = accountId } : null;
        context.RequestServices.GetRequiredService<CmsRequestLogger>().SetSessionDetails(new SessionContainer { SessionId = sessionId, Account = account });
    }
    await next();
});
app.MapControllers();
app.Run();

public class SignInController : ControllerBase
{
    [HttpPost("/signin")]
    public IActionResult SignIn([FromBody] SignInModel model) => Ok();
}
