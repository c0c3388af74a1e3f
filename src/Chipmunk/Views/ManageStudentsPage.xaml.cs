/*
 * Creates a view model, gives it this page's navigation and binds it as context, then awaits the
 * view model's own appearing work each time the page appears.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class ManageStudentsPage : ContentPage
{
    private ManageStudentsViewModel manageStudentsViewModel;
    public ManageStudentsPage()
	{
        Logger.EnterPageLog();
        InitializeComponent();

		manageStudentsViewModel = new ManageStudentsViewModel();
		manageStudentsViewModel.Navigation = this.Navigation;
		this.BindingContext = manageStudentsViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Runs after the base handler on every appearance, not just the first.
        await manageStudentsViewModel.OnAppearing();
    }
}
