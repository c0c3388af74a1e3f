/*
 * A MAUI page that creates its own view model, gives it the page's navigation and binds to it,
 * while exposing the view model's email as a page property.
 */
using Microsoft.Maui.Controls;

using Ralriren.Apps.Shared.Logging;

using Chipmunk.ViewModels;

namespace Chipmunk.Views;

public partial class SendVerificationCodePage : ContentPage
{
    private SendVerificationCodePageViewModel sendVerificationCodePageViewModel;
    /// <summary>
    /// Reads fall back to an empty string and writes are dropped while no view model exists.
    /// </summary>
    public string email {
        get => sendVerificationCodePageViewModel?.email ?? "";
        set {
            if (sendVerificationCodePageViewModel != null)
            {
                sendVerificationCodePageViewModel.email = value;
            }
        }
    }
    public SendVerificationCodePage()
	{
        Logger.EnterPageLog("");
        InitializeComponent();
        sendVerificationCodePageViewModel = new SendVerificationCodePageViewModel();
        // Navigation is assigned before binding, so the view model already has it.
        sendVerificationCodePageViewModel.Navigation = Navigation;
        BindingContext = sendVerificationCodePageViewModel;
    }
}
