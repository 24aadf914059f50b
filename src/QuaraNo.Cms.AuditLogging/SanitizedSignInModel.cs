/*
 * Sign-in model whose Password always reads as the removal placeholder and ignores assignments.
 */
namespace QuaraNo.Cms.AuditLogging
{
    public class SanitizedSignInModel : SignInModel
    {
        public override string Password
        {
            get
            {
                return CmsAuditLoggingModelBinder.RemovedPlaceholder;
            }
            set
            {
            }
        }
    }
}
