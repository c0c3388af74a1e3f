namespace Ralriren.Apps.Shared.Security;

/// <summary>
/// A saved login: the user's name (email) and password.
/// </summary>
public class UserCredential
{
    public string Username { get; set; }
    public string Password { get; set; }

    public UserCredential(string username, string password)
    {
        Username = username;
        Password = password;
    }

    /// <summary>
    /// Both the name and the password are given.
    /// </summary>
    public bool IsValid()
    {
        return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
    }
}
