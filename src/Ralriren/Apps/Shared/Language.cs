namespace Ralriren.Apps.Shared;

/// <summary>
/// The languages the app's texts are written in.
/// </summary>
public enum Language
{
    English,
    French,
    Spanish
}
