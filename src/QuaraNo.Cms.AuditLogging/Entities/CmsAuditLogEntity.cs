using System;
using System.Linq;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.AuditLogging.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// Provides a dynamic way to work with entity CMSAuditLog
    /// </summary>
    public class CmsAuditLogEntity : EntityBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="CmsAuditLogEntity"/> class.
        /// </summary> 
        public CmsAuditLogEntity()
            : base(CmsAuditLogFields.Table) { }

        #region table-fields

        #region Id

        /// <summary>
        /// Auto Field
        /// Auto identifier
        /// </summary>
        public uint Id
        {
            // Each property reads and writes the base class field store keyed by
            // CmsAuditLogFields, so names must match the columns of CmsAuditLogFields.Table.
            get => GetValue<uint>(CmsAuditLogFields.Id.Field);
            set => this[CmsAuditLogFields.Id.Field] = value;
        }

        #endregion

        #region TimeStart

        /// <summary>
        /// Auto Field
        /// Time when the request got received from the originator
        /// </summary>
        public DateTime? TimeStart
        {
            // CleanupLogs filters on this column when it purges rows older than seven days.
            get => GetValue<DateTime?>(CmsAuditLogFields.TimeStart.Field);
            set => this[CmsAuditLogFields.TimeStart.Field] = value;
        }

        #endregion

        #region TimeEnd

        /// <summary>
        /// Auto Field
        /// Time will be set when the response is ready to send
        /// </summary>
        public DateTime? TimeEnd
        {
            get => GetValue<DateTime?>(CmsAuditLogFields.TimeEnd.Field);
            set => this[CmsAuditLogFields.TimeEnd.Field] = value;
        }

        #endregion

        #region AuthenticationType

        /// <summary>
        /// Auto Field
        /// Type of authentication used.&lt;br/&gt;This should be a valid authentication type (see: Authentication.AuthenticationType)
        /// </summary>
        public AuthenticationLoggingType? AuthenticationType
        {
            get => GetValue<AuthenticationLoggingType?>(CmsAuditLogFields.AuthenticationType.Field);
            set => this[CmsAuditLogFields.AuthenticationType.Field] = value;
        }

        #endregion

        #region FkSession

        /// <summary>
        /// Auto Field
        /// Identifier of the session used for authentication
        /// </summary>
        public uint? FkSession
        {
            // Set from the session container only when a session is present.
            get => GetValue<uint?>(CmsAuditLogFields.FkSession.Field);
            set => this[CmsAuditLogFields.FkSession.Field] = value;
        }

        #endregion

        #region FkAccount

        /// <summary>
        /// Auto Field
        /// Identifier of the account for whom this request was made
        /// </summary>
        public uint? FkAccount
        {
            // Null when the session has no account, because SetSessionDetails copies Account?.Id.
            get => GetValue<uint?>(CmsAuditLogFields.FkAccount.Field);
            set => this[CmsAuditLogFields.FkAccount.Field] = value;
        }

        #endregion

        #region Origin

        /// <summary>
        /// Auto Field
        /// IP-address from the origin of this request
        /// </summary>
        public string Origin
        {
            // Null when the middleware could not read a remote address.
            get => GetValue<string>(CmsAuditLogFields.Origin.Field);
            set => this[CmsAuditLogFields.Origin.Field] = value;
        }

        #endregion

        #region Uri

        /// <summary>
        /// Auto Field
        /// URI for the request
        /// </summary>
        public string Uri
        {
            // Filled from GetDisplayUrl, so it holds scheme, host, path and query string.
            get => GetValue<string>(CmsAuditLogFields.Uri.Field);
            set => this[CmsAuditLogFields.Uri.Field] = value;
        }

        #endregion

        #region Method

        /// <summary>
        /// Auto Field
        /// Type of method used for this request.&lt;br/&gt;This should be a valid HTTP-method (GET, POST, PUT, PATCH, DELETE, CONNECT, OPTIONS, TRACE), or a custom HTTP-method which is recognized by CMS.
        /// </summary>
        public string Method
        {
            get => GetValue<string>(CmsAuditLogFields.Method.Field);
            set => this[CmsAuditLogFields.Method.Field] = value;
        }

        #endregion

        #region Payload

        /// <summary>
        /// Auto Field
        /// The payload of the request as a string
        /// </summary>
        public string Payload
        {
            // The listener has already turned object payloads into a string before assigning them
            // here.
            get => GetValue<string>(CmsAuditLogFields.Payload.Field);
            set => this[CmsAuditLogFields.Payload.Field] = value;
        }

        #endregion

        #region Invocation

        /// <summary>
        /// Auto Field
        /// Type of invocation for this request
        /// </summary>
        public InvocationType? Invocation
        {
            // The middleware always sets Request for the entries it publishes.
            get => GetValue<InvocationType?>(CmsAuditLogFields.Invocation.Field);
            set => this[CmsAuditLogFields.Invocation.Field] = value;
        }

        #endregion

        #region StatusCode

        /// <summary>
        /// Auto Field
        /// The HTTP-Status code which should be sent to the originator of this request.&lt;br/&gt;Valid status-codes are any numerical value which are specified in the HTTP specification
        /// </summary>
        public int? StatusCode
        {
            // For middleware entries, this is the response status read after the pipeline
            // finished.
            get => GetValue<int?>(CmsAuditLogFields.StatusCode.Field);
            set => this[CmsAuditLogFields.StatusCode.Field] = value;
        }
        #endregion
        #endregion
        
        
    }

}
