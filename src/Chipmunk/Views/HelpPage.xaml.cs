/*
 * Shows a help page bound to a view model built from the current page and a custom message, and
 * passes the page's appearing event on to that view model.
 */
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class HelpPage : ContentPage
{
    ViewModels.HelpPageViewModel helpPageViewModel;

    public HelpPage(string currentPage, string customMessage)
    {
        Logger.EnterPageLog("");

        InitializeComponent();

        helpPageViewModel = new ViewModels.HelpPageViewModel(currentPage, customMessage);
        // Gives the view model this page's navigation before it becomes the binding context.
        helpPageViewModel.Navigation = this.Navigation;

        this.BindingContext = helpPageViewModel;
    }

    protected override void OnAppearing()
    {        
        base.OnAppearing();
        helpPageViewModel.OnAppearing();
    }
}
