using Chipmunk.Models;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;

namespace Chipmunk.Views;

/// <summary>
/// The first page of a new install. Its way on goes through the terms of use (to be accepted
/// once) to the code entry page.
/// </summary>
public partial class WelcomePage : ContentPage
{
    public WelcomePage()
    {
        Logger.EnterPageLog("");
        InitializeComponent();
    }

    private async void Next_Clicked(object sender, EventArgs e)
    {
        if (XamSettings.FirstTimeStartup)
        {
            await Navigation.PushAsync(new TermsOfUsePage(true));
        }
        else
        {
            await UIUtil.LaunchPage(new QuickCodePage(), true);
        }
    }
}
