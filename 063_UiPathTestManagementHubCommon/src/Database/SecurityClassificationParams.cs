/*
 * String constants for security classification: confidentiality labels, information types and a
 * rank. Labels come in plain and GDPR forms at two levels, Confidential and Highly Confidential.
 * Values contain spaces and hyphens and are used as written.
 */
namespace UiPath.TestManagementHub.Common.Database;

public static class SecurityClassificationParams
{
    public const string LabelHighlyConfidential = "Highly Confidential";
    public const string InformationTypeFinancial = "Financial";
    public const string CriticalRank = "CRITICAL";
    public const string LabelConfidential = "Confidential";
    public const string InformationTypeCredentials = "Credentials";
    public const string InformationTypeContactInfo = "ContactInfo";
    public const string InformationTypeName = "Name";
    public const string LabelConfidentialGdpr = "Confidential - GDPR";
    public const string LabelHighlyConfidentialGdpr = "Highly Confidential - GDPR";
    public const string InformationTypeOther = "Other";
}
