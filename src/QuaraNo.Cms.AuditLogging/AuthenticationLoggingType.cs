/*
 * Codes for how an audit-logged request was authenticated, numbered from one.
 */
namespace QuaraNo.Cms.AuditLogging.Entities
{
    public enum AuthenticationLoggingType
    {
        Anonymous = 1,
        OAuth = 2,
        Session = 3,
        APIKey = 4,
        JWT = 5,
        System = 6,
    }
}
