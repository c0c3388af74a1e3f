/*
 * Builds the reset page for one email address, handing it and the page's navigation to a new view
 * model that becomes the binding source.
 */
using Chipmunk.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.Maui.Controls.Internals;
using Chipmunk.Controls;
using Ralriren.Apps.Shared.Controls;

/// <summary>
/// Contains all the views to display the app.
/// </summary>
namespace Chipmunk.Views;

public partial class PasswordResetPage : ContentPage
{
    PasswordResetPageViewModel passwordResetPageViewModel;

    public PasswordResetPage(string email)
    {
        Ralriren.Apps.Shared.Logging.Logger.EnterPageLog("");

        InitializeComponent();

        passwordResetPageViewModel = new PasswordResetPageViewModel(email);
        // Set after construction, so the view model's constructor cannot use navigation yet.
        passwordResetPageViewModel.Navigation = Navigation;
        BindingContext = passwordResetPageViewModel;
    }
}
