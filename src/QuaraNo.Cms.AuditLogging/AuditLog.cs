using System;
using QuaraNo.Cms.AuditLogging.Entities;

namespace QuaraNo.Cms.AuditLogging
{
    /// <summary>
    /// Per-request record that the request logger, the model binder and the middleware fill in. The
    /// middleware then publishes it to the message broker, and CmsAuditLoggingListener stores it.
    /// Every field is nullable, so a partly filled record can still be stored.
    /// </summary>
    public class AuditLog
    {
        /// <summary>
        /// Type of authentication used.<br/>This should be a valid authentication type (see: Authentication.AuthenticationType)
        /// </summary>
        public AuthenticationLoggingType? AuthenticationType { get; set; } 

        /// <summary>
        /// Identifier of if there was a session present during authentication.
        /// </summary>
        public uint? FkSession { get; set; }

        /// <summary>
        /// Identifier of the account for whom this request was/will be made.
        /// </summary>
        public uint? FkAccount { get; set; }

        /// <summary>
        /// Time when the request got received from the originator
        /// </summary>
        public DateTime? TimeStart { get; set; }

        /// <summary>
        /// Time when the request got handled.
        /// </summary>
        public DateTime? TimeEnd { get; set; }

        /// <summary>
        /// URI for the request
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Type of method used for this request.<br/>This should be a valid HTTP-method (GET, POST, PUT, PATCH, DELETE, CONNECT, OPTIONS, TRACE), or a custom HTTP-method which is recognized by CMS.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// The payload of the request as a string
        /// </summary>
        public object Payload { get; set; }

        /// <summary>
        /// Type of invocation for this request.<br/>The InvocationType can either be some kind of request, or a message queue.
        /// </summary>
        public InvocationType? Invocation { get; set; }

        /// <summary>
        /// IP-address from the origin of this request
        /// </summary>
        public string Origin { get; set; }
        
        /// <summary>
        /// The HTTP-Status code which should be sent to the originator of this request.<br/>Valid status-codes are any numerical value which are specified in the HTTP specification.
        /// </summary>
        public int? StatusCode { get; set; }
    }
}
