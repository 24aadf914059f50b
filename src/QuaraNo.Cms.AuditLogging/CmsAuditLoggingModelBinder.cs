/*
 * Binds request bodies and records them for the audit log. The body is read as UTF-8 text, stored
 * on the request's AuditLog as the payload, and then deserialized into the action's model type.
 * When that type has properties marked DataType.Password, the logged payload is a re-serialized
 * copy with those properties overwritten by a placeholder, while the model given to the action
 * keeps the real values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Serialization;
using System.Reflection;

namespace QuaraNo.Cms.AuditLogging
{
    public class CmsAuditLoggingModelBinder : IModelBinder
    {
        public readonly CmsSerializationHelper SerializationHelper;
        public readonly ILogger Logger;
        /// <summary>
        /// Caches the password properties of each model type and is shared by all binder instances.
        /// A type with no such properties is stored as null, so the reflection scan runs only once
        /// per type.
        /// </summary>
        public static ConcurrentDictionary<Type, List<PropertyInfo>> SanitizeLoggingTypes = new ConcurrentDictionary<Type, List<PropertyInfo>>();
        public const string RemovedPlaceholder = "***REMOVED***";

        public CmsAuditLoggingModelBinder(CmsSerializationHelper serializationHelper, ILogger<CmsAuditLoggingModelBinder> logger)
        {
            SerializationHelper = serializationHelper;
            Logger = logger;
        }

        public virtual List<PropertyInfo> GetPasswordProperties(Type modelType)
        {
            return SanitizeLoggingTypes.GetOrAdd(modelType, type =>
            {
                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty)
                .Where(p => p.GetCustomAttributes().Any(a => a is DataTypeAttribute dataTypeAttribute && dataTypeAttribute.DataType == DataType.Password))
                .ToList();
                if (!properties.Any())
                    return null;
                return properties;
            });
        }

        public async Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
            {
                throw new ArgumentNullException(nameof(bindingContext));
            }
            var request = bindingContext.HttpContext.Request;
            // Buffering lets the body be read here and rewound afterwards. The reader is opened
            // with leaveOpen, so disposing it does not close the body.
            request.EnableBuffering();
            var position = request.Body.Position;
            var modelType = bindingContext.ModelType;
            using (var reader = new StreamReader(
                    bindingContext.HttpContext.Request.Body,
                    Encoding.UTF8, false, -1, true))
            {
                var payload = await reader.ReadToEndAsync();

                var auditLog = bindingContext.HttpContext.RequestServices.GetService<AuditLog>();
                auditLog.Payload = payload;

                var properties = GetPasswordProperties(modelType);
                if (properties != null && properties.Any())
                {
                    try
                    {
                        // A separate copy is deserialized so that overwriting passwords leaves the
                        // returned model untouched. For example, a body whose Password holds a
                        // secret is logged with that value replaced by the placeholder.
                        var model = SerializationHelper.DeserializeObject(payload, modelType);
                        foreach (var item in properties)
                        {
                            item.SetValue(model, RemovedPlaceholder);
                        }
                        auditLog.Payload = SerializationHelper.SerializeObject(model);
                    }
                    catch (Exception e)
                    {
                        // If the copy cannot be built, the whole payload is replaced rather than
                        // logging raw text that may hold passwords.
                        auditLog.Payload = RemovedPlaceholder;
                        Logger?.LogError(e, e.Message);
                    }
                }


                request.Body.Position = position;
                var result = SerializationHelper.DeserializeObject(payload, modelType);
                bindingContext.Result = ModelBindingResult.Success(result);
            }
        }
    }
}
