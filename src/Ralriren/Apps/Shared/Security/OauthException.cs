namespace Ralriren.Apps.Shared.Security;

/// <summary>
/// The login token could not be obtained or was refused.
/// </summary>
public class OauthException : Exception
{
    public OauthException(string message) : base(message)
    {
    }

    public OauthException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
