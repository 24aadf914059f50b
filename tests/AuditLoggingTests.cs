/*
 * Checks the audit module from end to end: requests go through an in-memory HttpClient, or rows
 * and loggers are used directly, and each test then reads its row back from the shared SQLite
 * file. Every test uses its own uri, so rows left by other tests on the shared fixture don't
 * match. The cases cover the stored request fields, password removal, session and account ids,
 * cleanup of old rows, the reference id of each scope, and the field attribute.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.AuditLogging.Entities;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Serialization;
using QuaraNo.Orm.Entities;
using Xunit;

namespace QuaraNo.Cms.AuditLogging.Tests
{
    [Collection("app")]
    public class AuditLoggingTests
    {
        private readonly AuditLogApp App;

        /// <summary>
        /// xUnit passes the single AuditLogApp of the "app" collection, so these tests share one
        /// host and one database.
        /// </summary>
        public AuditLoggingTests(AuditLogApp app)
        {
            App = app;
        }

        /// <summary>
        /// This helper is public because RuleTests uses it as well.
        /// </summary>
        public static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public async Task RequestIsStored()
        {
            // No route matches, so the response is a 404 that still passes through the audit
            // middleware.
            var response = await App.CreateClient().GetAsync("/nothing-here");

            var row = App.Row("/nothing-here");
            Assert.Equal(404, (int)response.StatusCode);
            // The enum is cast to long because SQLite returns integer columns as Int64.
            Assert.Equal((long)InvocationType.Request, row["invocation"]);
            Assert.Equal("GET", row["method"]);
            Assert.Equal("http://localhost/nothing-here", row["uri"]);
            Assert.Equal(404L, row["status_code"]);
            // The times are stored as text, so the ordinal comparison only holds while the stored
            // format sorts in the same order as time.
            Assert.True(string.CompareOrdinal((string)row["time_start"], (string)row["time_end"]) <= 0);
            // A GET without a body stores no payload.
            Assert.Null(row["payload"]);
        }

        [Fact]
        public async Task PasswordIsRemovedFromPayload()
        {
            var response = await App.CreateClient().PostAsync("/signin", Json("{\"Password\":\"secret\"}"));

            var payload = (string)App.Row("/signin")["payload"];
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Contains(CmsAuditLoggingModelBinder.RemovedPlaceholder, payload);
            // The posted password "secret" must not appear anywhere in the stored JSON.
            Assert.DoesNotContain("secret", payload);
        }

        [Fact]
        public async Task SessionIsRecorded()
        {
            var client = App.CreateClient();
            var request = new HttpRequestMessage(HttpMethod.Get, "/with-session");
            request.Headers.Add("X-Session-Id", "12");
            request.Headers.Add("X-Account-Id", "34");
            await client.SendAsync(request);
            // The same client sends no headers here, so this row must have no session, account or
            // authentication type.
            await client.GetAsync("/without-session");

            var with = App.Row("/with-session");
            Assert.Equal((long)AuthenticationLoggingType.Session, with["authentication_type"]);
            // The header values 12 and 34 come back as long.
            Assert.Equal(12L, with["fk_session"]);
            Assert.Equal(34L, with["fk_account"]);
            var without = App.Row("/without-session");
            Assert.Null(without["authentication_type"]);
            Assert.Null(without["fk_session"]);
            Assert.Null(without["fk_account"]);
        }

        [Fact]
        public void CleanupLogsDeletesRowsOlderThanSevenDays()
        {
            using (var scope = App.Services.CreateScope())
            using (var entityHelper = EntityHelper.Create())
            {
                // The rows are saved directly, one 8 days and one 1 day back, on each side of the
                // seven-day limit named in the test.
                new CmsAuditLogEntity { TimeStart = DateTime.Now.AddDays(-8), Uri = "/eight-days-old" }.Save(entityHelper);
                new CmsAuditLogEntity { TimeStart = DateTime.Now.AddDays(-1), Uri = "/one-day-old" }.Save(entityHelper);

                scope.ServiceProvider.GetRequiredService<CmsRequestLogger>().CleanupLogs(new CmsRequestContext());
            }

            // No wait is needed, because the rows are written and cleaned up before these lookups.
            Assert.Null(App.Row("/eight-days-old", wait: false));
            Assert.NotNull(App.Row("/one-day-old", wait: false));
        }

        [Fact]
        public void EachRequestLoggerHasItsOwnReferenceId()
        {
            using var first = App.Services.CreateScope();
            using var second = App.Services.CreateScope();
            var logger = first.ServiceProvider.GetRequiredService<CmsRequestLogger>();

            // Calling the same logger twice must give the same id, while a logger in another scope
            // must give a different one.
            var id = logger.GetReferenceId();

            Assert.Equal(id, logger.GetReferenceId());
            Assert.NotEqual(id, second.ServiceProvider.GetRequiredService<CmsRequestLogger>().GetReferenceId());
        }

        [Fact]
        public void SanitizedSignInModelHidesPassword()
        {
            // The model is serialized directly through the registered helper, without any HTTP
            // request.
            var json = App.Services.GetRequiredService<CmsSerializationHelper>().SerializeObject(new SanitizedSignInModel { Password = "secret" });

            Assert.Contains(CmsAuditLoggingModelBinder.RemovedPlaceholder, json);
            Assert.DoesNotContain("secret", json);
        }

        [Fact]
        public void FieldAttributeGivesTheFieldOfItsIndex()
        {
            foreach (var index in Enum.GetValues<CmsAuditLogFieldIndex>())
                Assert.Same(typeof(CmsAuditLogFields).GetProperty(index.ToString()).GetValue(null), new CmsAuditLogFieldAttribute(index).Field);
        }
    }
}
