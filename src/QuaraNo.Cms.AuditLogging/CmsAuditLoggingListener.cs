/*
 * Persists audit records: ForceUpdate copies each field of an AuditLog into a new
 * CmsAuditLogEntity and saves it through an EntityHelper that is disposed when the call ends. A
 * null record is skipped without touching storage.
 */
using System;
using System.Globalization;
using Microsoft.Extensions.Hosting;
using QuaraNo.Common;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Notify;
using QuaraNo.Common.MessageBroker;
using QuaraNo.Cms.Serialization;

namespace QuaraNo.Cms.AuditLogging
{
    public class CmsAuditLoggingListener : CmsMessageBrokerListener<AuditLog>
    {
        public readonly CmsSerializationHelper SerializationHelper;

        public CmsAuditLoggingListener(IHostApplicationLifetime applicationLifetime, CmsSerializationHelper serializationHelper, IMessageBroker broker) : base(applicationLifetime, broker)
        {
            SerializationHelper = serializationHelper;
        }

        public override void ForceUpdate(AuditLog auditLog)
        {
            if (auditLog == null)
                return;
            using (EntityHelper entityHelper=EntityHelper.Create())
            {
                // Payload is reduced to a string by its type code: complex objects are serialized,
                // DBNull and Empty become null, strings pass through, and numbers, dates and other
                // simple values are converted with the invariant culture, so the stored text does
                // not depend on the server locale. A null payload gives a null type code, which
                // matches none of the named arms and falls to the invariant conversion.
                CmsAuditLogEntity auditLogEntity = new CmsAuditLogEntity {
                    TimeStart=auditLog.TimeStart,
                    TimeEnd=auditLog.TimeEnd,
                    AuthenticationType=auditLog.AuthenticationType,
                    FkSession=auditLog.FkSession,
                    FkAccount=auditLog.FkAccount,
                    Origin=auditLog.Origin,
                    Uri=auditLog.Uri,
                    Method=auditLog.Method,
                    Payload=auditLog.Payload?.GetType().GetTypeCode() switch
                        {
                            System.TypeCode.Object => SerializationHelper.SerializeObject(auditLog.Payload),
                            System.TypeCode.Empty => null,
                            System.TypeCode.DBNull => null,
                            System.TypeCode.String => auditLog.Payload as string,
                            _ => ConvertValue.To<string>(auditLog.Payload, CultureInfo.InvariantCulture)
                        },
                    Invocation=auditLog.Invocation,
                    StatusCode=auditLog.StatusCode,
                };
                auditLogEntity.Save(entityHelper);
            }
        }
    }
}
