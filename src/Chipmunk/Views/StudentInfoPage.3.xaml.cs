using System;
using Chipmunk.ViewModels;

namespace Chipmunk.Views;

public partial class StudentInfoPage : TabbedPage
{
    protected override async void OnAppearing()
    {
		base.OnAppearing();
        // Runs on every appearance, so returning to the page refreshes data.
        await studentInfoPageViewModel.OnAppearing();
    }
}
