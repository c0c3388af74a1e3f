/*
 * Shows the splash screen without a navigation bar: the constructor builds the view model, hands
 * it this page's navigation and binds it, and each appearance of the page is forwarded to the view
 * model's async OnAppearing.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class SplashPage : ContentPage
{
    private SplashPageViewModel? splashPageViewModel;

    public SplashPage()
    {
        Logger.EnterPageLog("");
        InitializeComponent();

        // Set this page as hidden in the apps navigation bar. It still functions as before for the navigation on this page
        NavigationPage.SetHasNavigationBar(this, false);

        splashPageViewModel = new SplashPageViewModel();
        // Passes this page's navigation to the view model so it can navigate from this page.
        splashPageViewModel.Navigation = this.Navigation;
        BindingContext = splashPageViewModel;
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The constructor always assigns the view model, so it is set by the time the page
        // appears.
        await splashPageViewModel.OnAppearing();
    }
}
