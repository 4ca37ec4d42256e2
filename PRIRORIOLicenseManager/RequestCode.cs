/*
 * Holds the mail address shown in the deactivation form's explanation link.
 */
namespace PRIRORIOLicenseManager
{
    /// <summary>
    /// ライセンス窓口への依頼先
    /// </summary>
    public static class RequestCode
    {
        public const string LICENSE_EMAIL = "license@example.com";
    }
}
