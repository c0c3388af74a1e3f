using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class AddStudentPage : ContentPage
{
    private AddStudentPageViewModel viewModel;
    private ManageStudentsViewModel manageStudentsViewModel;

    public AddStudentPage(ManageStudentsViewModel manageStudentsViewModel)
    {
        Logger.EnterPageLog();
        InitializeComponent();

        this.manageStudentsViewModel = manageStudentsViewModel;
        BindingContext = viewModel = new AddStudentPageViewModel();
        viewModel.Navigation = this.Navigation;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // The student list reloads when it appears again, so it shows the added student.
        if (viewModel.StudentAddSuccess)
            manageStudentsViewModel.InvalidateStudentList();
    }

    private void SchoolTextChanged(object sender, TextChangedEventArgs e)
    {
        viewModel.EntryTextChanged.Execute(null);
    }

    private void SchoolSuggestionTapped(object sender, ItemTappedEventArgs e)
    {
        // Setting the text reopens the list through the entry's command, so it is closed after.
        viewModel.SchoolText = (string)e.Item;
        viewModel.CloseSuggestionList();
        viewModel.SchoolChangedCommand();
    }
}
