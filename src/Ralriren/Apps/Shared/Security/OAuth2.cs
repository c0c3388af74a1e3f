namespace Ralriren.Apps.Shared.Security;

/// <summary>
/// The age of the current login token. Whoever receives a token sets TokenObtainedUtc.
/// </summary>
public static class OAuth2
{
    /// <summary>
    /// When the current token was received (UTC); MinValue until a token is received.
    /// </summary>
    public static DateTime TokenObtainedUtc { get; set; } = DateTime.MinValue;

    public static TimeSpan TokenAge => DateTime.UtcNow - TokenObtainedUtc;
}
