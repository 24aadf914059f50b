/*
 * Codes for where an audit-logged invocation came from, numbered from one.
 */
namespace QuaraNo.Cms.AuditLogging.Entities
{
    public enum InvocationType
    {
        Request = 1,
        MessageQueue = 2,
        System = 3,
    }
}
