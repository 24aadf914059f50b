/*
 * Tests the module's rules below the HTTP level: the listener stores payloads as text in the same
 * form under any culture and ignores a null message. The binder provider gives the audit binder
 * only to class parameters bound from the body. An empty sign-in body stores only the placeholder.
 * The host and database are shared with AuditLoggingTests through the "app" collection.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace QuaraNo.Cms.AuditLogging.Tests
{
    [Collection("app")]
    public class RuleTests
    {
        private readonly AuditLogApp App;

        public RuleTests(AuditLogApp app)
        {
            App = app;
        }

        [Fact]
        public void ListenerStoresPayloadAsText()
        {
            var listener = App.Services.GetRequiredService<CmsAuditLoggingListener>();
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes 1.5 as "1,5", so this checks that the stored payload does not
                // depend on the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                listener.ForceUpdate(new AuditLog { Uri = "/payload-object", Payload = new { Name = "value" } });
                listener.ForceUpdate(new AuditLog { Uri = "/payload-number", Payload = 1.5 });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Equal("{\"Name\":\"value\"}", App.Row("/payload-object")["payload"]);
            Assert.Equal("1.5", App.Row("/payload-number")["payload"]);
            var count = App.Count();
            // A null message must store no row, so the count stays the same.
            listener.ForceUpdate(null);
            Assert.Equal(count, App.Count());
        }

        /// <summary>
        /// This method is never called; its parameters supply metadata: a class from the body, a
        /// string and an int from the body, and a class without FromBody.
        /// </summary>
        private static void Actions([FromBody] SignInModel body, [FromBody] string text, [FromBody] int number, SignInModel query)
        {
        }

        /// <summary>
        /// The binder comes from MVC's own factory, so the registered providers, with the audit
        /// provider first, make the choice; the cast is needed because GetMetadataForParameter
        /// belongs to ModelMetadataProvider, not to the interface.
        /// </summary>
        private IModelBinder Binder(ParameterInfo parameter) => App.Services.GetRequiredService<IModelBinderFactory>().CreateBinder(
            new ModelBinderFactoryContext { Metadata = ((ModelMetadataProvider)App.Services.GetRequiredService<IModelMetadataProvider>()).GetMetadataForParameter(parameter) });

        [Fact]
        public void ProviderGivesAuditBinderToBodyBoundClassesOnly()
        {
            var parameters = typeof(RuleTests).GetMethod(nameof(Actions), BindingFlags.NonPublic | BindingFlags.Static).GetParameters();

            Assert.IsType<CmsAuditLoggingModelBinder>(Binder(parameters[0]));
            // parameters[1..] covers the string, the int and the class not bound from the body.
            Assert.All(parameters[1..], parameter => Assert.IsNotType<CmsAuditLoggingModelBinder>(Binder(parameter)));
            Assert.Throws<ArgumentNullException>(() => new CmsAuditLoggingModelBinderProvider().GetBinder(null));
        }

        [Fact]
        public async Task PasswordModelWithoutModelStoresPlaceholder()
        {
            // The "?empty" query gives this request a uri that is different from the other /signin
            // test, because Row matches on the end of the uri.
            await App.CreateClient().PostAsync("/signin?empty", AuditLoggingTests.Json(""));

            Assert.Equal(CmsAuditLoggingModelBinder.RemovedPlaceholder, App.Row("/signin?empty")["payload"]);
        }
    }
}
