/*
 * Ties a request to the AuditLog given at construction. Session details are written into that
 * record, CleanupLogs deletes stored audit rows older than a week, and each logger can hand out a
 * process-wide sequential reference id.
 */
using System;
using System.Threading;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;
using QuaraNo.Orm;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using System.IO;
using QuaraNo.Cms.AuditLogging.Entities;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.AuditLogging
{
    public class CmsAuditLoggingRequestLogger : CmsRequestLogger
    {
        private static long _referenceID = 0;

        public CmsAuditLoggingRequestLogger(AuditLog auditLog)
        {
            Current = auditLog;
        }

        public void CleanupLogs(CmsRequestContext requestContext)
        {
            // The cutoff is midnight seven days before the local date, so the rows removed do not
            // depend on the time of day of the call.
            var removeolderlogs = DateTime.Now.Date.AddDays(-7);
            using EntityHelper entityHelper = EntityHelper.Create();
            entityHelper.DeleteEntities<CmsAuditLogEntity>(CmsAuditLogFields.TimeStart < removeolderlogs);
        }

        public CmsRequestLoggerModel RequestLog { get; set; }

        protected readonly AuditLog Current;

        public void SetDisableRequestLogging(bool value)
        {
        }


        protected long? _currentReferenceID=null;

        /// <summary>
        /// The shared counter is incremented atomically. The first call fixes this logger's id and
        /// later calls return the same number, so the first logger to ask gets 1 and the second
        /// gets 2.
        /// </summary>
        public long GetReferenceId() => _currentReferenceID ??= Interlocked.Increment(ref _referenceID);


        public void Set()
        {
        }

        public void SetSessionDetails(ISessionContainer session)
        {
            if (session?.HasSession() == true)
            {
                Current.AuthenticationType = AuthenticationLoggingType.Session;
                Current.FkSession = session.SessionId;
                Current.FkAccount = session.Account?.Id;
            }

        }
    }
}
