/*
 * Mutable data holder whose setters accept any value without validation.
 */
namespace DravoMex;

/// <summary>
/// Lightweight holder for the user's display name, premium status and license tier.
/// </summary>
public class UserInfo
{
    public string Name { get; set; } = "";
    /// <summary>
    /// Not derived from LicenseTier, so the two can disagree.
    /// </summary>
    public bool IsPremium { get; set; }
    public string LicenseTier { get; set; } = "free";
}
