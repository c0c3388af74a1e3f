/*
 * Page that logs entry, builds its view model from the optional student and bsrv guids, awaits
 * that model's own appearing step, and refocuses the student or stop picker when tapped.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Controls;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class ChooseRadiusPage : ContentPage
{
    private ChooseRadiusViewModel viewModel;

    public ChooseRadiusPage(Guid? studentGuid = null, Guid? bsrvGuid = null)
    {
        Logger.EnterPageLog();

        InitializeComponent();

        // The same instance is kept in the field so OnAppearing can call it.
        BindingContext = viewModel = new ChooseRadiusViewModel(studentGuid, bsrvGuid);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.OnAppearing();
    }

    private void StudentPickerTapped(object sender, EventArgs e)
    {
        // Focus is dropped first when held, so the Focus call below always starts from an
        // unfocused picker.
        if (StudentPicker.IsFocused)
            StudentPicker.Unfocus();
        StudentPicker.Focus();
    }

    private void StopPickerTapped(object sender, EventArgs e)
    {
        if (StopPicker.IsFocused)
            StopPicker.Unfocus();
        StopPicker.Focus();
    }
}
