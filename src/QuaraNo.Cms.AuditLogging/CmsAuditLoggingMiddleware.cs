/*
 * Times each HTTP request around the rest of the pipeline. If the request's services provide an
 * AuditLog, it fills in the request details and publishes the record on the message broker.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Common;
using Microsoft.Extensions.Logging;
using QuaraNo.Common.MessageBroker;

namespace QuaraNo.Cms.AuditLogging
{
    public class CmsAuditLoggingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger Logger;

        private readonly IMessageBroker MessageBroker;

        public CmsAuditLoggingMiddleware(RequestDelegate next, ILogger<CmsAuditLoggingMiddleware> logger, IMessageBroker messageBroker)
        {
            _next = next;
            Logger = logger;
            MessageBroker = messageBroker;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Taken before the downstream call so that TimeStart to TimeEnd covers all later
            // middleware and the endpoint.
            var startTime = DateTime.Now;
            await _next.Invoke(context);
            // Fields are filled only after the pipeline returns, so StatusCode is the value the
            // endpoint finally set.
            if (context.RequestServices.GetService<AuditLog>() is AuditLog auditLog)
            {
                auditLog.Invocation = AuditLogging.Entities.InvocationType.Request;
                auditLog.Origin = context.Request.RemoteIPAddres()?.address?.ToString();
                auditLog.Uri = context.Request.GetDisplayUrl();
                auditLog.Method = context.Request?.Method;
                auditLog.StatusCode = context.Response.StatusCode;
                auditLog.TimeStart = startTime;
                auditLog.TimeEnd = DateTime.Now;
                MessageBroker?.Publish(auditLog);
            }
        }
    }
}
