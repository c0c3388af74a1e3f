/*
 * Binds the page to a new ETAViewModel and passes appearance events on to it each time the page is
 * shown.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class ETAPage : ContentPage
{
    ETAViewModel viewModel;
    public ETAPage()
    {
        Logger.EnterPageLog("");
        InitializeComponent();
        BindingContext = viewModel = new ETAViewModel();
    }

    protected override async void OnAppearing()
    {
        // Assigned before the await so that the view model's OnAppearing already has the list
        // control.
        viewModel.studentEtaListView = StudentETAListView;
        base.OnAppearing();
        await viewModel.OnAppearing();
    }
}
