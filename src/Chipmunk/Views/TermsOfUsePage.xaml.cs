using Chipmunk.Models;
using Chipmunk.Utilities;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;

namespace Chipmunk.Views;

/// <summary>
/// Shows the terms of use. With acceptance asked for, agreeing ends the first-time setup and
/// opens the code entry page.
/// </summary>
public partial class TermsOfUsePage : ContentPage
{
    public TermsOfUsePage(bool showAcceptButton)
    {
        Logger.EnterPageLog("");
        InitializeComponent();
        AcceptButton.IsVisible = showAcceptButton;
    }

    private async void Accept_Clicked(object sender, EventArgs e)
    {
        XamSettings.FirstTimeStartup.Set(false);
        await UIUtil.LaunchPage(new QuickCodePage(), true);
    }

    private async void Help_Clicked(object sender, EventArgs e)
    {
        await Util.LaunchHelp("TermsOfUsePage");
    }
}
