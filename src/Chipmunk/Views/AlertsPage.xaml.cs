/*
 * Builds a page whose view model is both its binding context and the target of its appearing
 * event.
 */
namespace Chipmunk.Views;

public partial class AlertsPage : ContentPage
{
    Chipmunk.ViewModels.AlertPageViewModel alertPageViewModel;

    public AlertsPage()
    {
        Ralriren.Apps.Shared.Logging.Logger.EnterPageLog("");
        InitializeComponent();
        // The field holds the bound instance, so OnAppearing calls the same view model the
        // bindings use.
        BindingContext = alertPageViewModel = new Chipmunk.ViewModels.AlertPageViewModel();
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        await alertPageViewModel.OnAppearing();
    }
}
