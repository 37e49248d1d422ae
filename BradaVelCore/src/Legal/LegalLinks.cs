namespace BradaVel.Core.Legal;

/// <summary>Where the privacy policy and terms of use are published.</summary>
public static class LegalLinks
{
    public static Uri PrivacyPolicy { get; } = new("https://bradavel.app/privacy");
    public static Uri TermsOfUse { get; } = new("https://bradavel.app/terms");
}
