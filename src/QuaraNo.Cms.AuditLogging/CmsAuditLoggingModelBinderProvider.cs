/*
 * Supplies the audit logging binder for body-bound parameters whose type code, after
 * NormalizeFieldType, is Object. For other parameters it returns null, so other providers handle
 * them.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace QuaraNo.Cms.AuditLogging
{
    public class CmsAuditLoggingModelBinderProvider : IModelBinderProvider
    {
        protected virtual CmsAuditLoggingModelBinder AuditLoggingModelBinder { get; set; }

        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // The binder is resolved from services on the first match and reused for later
            // parameters.
            if (context.Metadata?.BindingSource == BindingSource.Body && context.Metadata?.ModelType?.NormalizeFieldType()?.GetTypeCode() == System.TypeCode.Object)
                return AuditLoggingModelBinder ??= context.Services.GetService<CmsAuditLoggingModelBinder>();
            return null;
        }
    }
}
