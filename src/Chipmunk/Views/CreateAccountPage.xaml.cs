/*
 * Builds a page whose constructor creates its view model, hands it the page's navigation and binds
 * it, then awaits that view model's appearing work each time the page shows.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class CreateAccountPage : ContentPage
{
    CreateAccountPageViewModel createAccountPageViewModel;

    public CreateAccountPage()
    {
        Logger.EnterPageLog();
        InitializeComponent();
        createAccountPageViewModel = new CreateAccountPageViewModel();
        // Lets the view model navigate from this page.
        createAccountPageViewModel.Navigation = Navigation;
        BindingContext = createAccountPageViewModel;
    }

    protected async override void OnAppearing()
    {
        // Runs before the base handler, which waits for this call to finish.
        await createAccountPageViewModel.OnAppearing();
        base.OnAppearing();
    }
}
