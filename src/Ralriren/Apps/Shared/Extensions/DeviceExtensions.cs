namespace Ralriren.Apps.Shared.Extensions;



/// <summary>
/// Platform extensions
/// </summary>
public class DeviceExtensions
{
    public static string FontOnPlatform(string fontFamily)
    {
        // Android looks up the font by file name, so "Foo" becomes "Foo.ttf#Foo".
        if ( Microsoft.Maui.Controls.Device.RuntimePlatform == "Android" )
        {
            return $"{fontFamily}.ttf#{fontFamily}";
        }

        return fontFamily;
    }


    /// <summary>
    /// Enable phone clent dialing from xaml or code (tel:)
    /// </summary>
    public static void OpenPhoneClient(string? phoneNumber)
    {
        if ( string.IsNullOrEmpty(phoneNumber) )
        {
            return;
        }

        // The Uri constructor throws on malformed input; this method does not catch that.
        var url = new Uri("tel:" + phoneNumber);
        // Not awaited, so failures to launch go unobserved by the caller.
        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(url);
    }

    /// <summary>
    /// Enable email client from xaml or code (mailto:)
    /// </summary>
    public static void OpenEmailClient(string? email)
    {
        if ( string.IsNullOrEmpty(email) )
        {
            return;
        }
        var url = new Uri("mailto:" + email);
        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(url);
    }

    /// <summary>
    /// Use style large text to display larger
    /// </summary>
    public static bool LargeText => GetFontScale() > 1.2;

    public static bool RegularText => !LargeText;

    /// <summary>
    /// Get font scale.
    /// </summary>
    public static double GetFontScale()
    {
        // Always 1, so LargeText is currently always false and RegularText always true.
        return 1;
    }
}
