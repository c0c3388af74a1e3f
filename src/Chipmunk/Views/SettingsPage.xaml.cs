/*
 * Code-behind for a settings page that creates its view model, gives it the page's Navigation and
 * makes it the binding context. Appearing is forwarded to the view model, and tap handlers refocus
 * the pickers.
 */
namespace Chipmunk.Views;

public partial class SettingsPage : ContentPage
{
	private ViewModels.SettingsPageViewModel settingsPageViewModel;


    #region Constructors
    public SettingsPage()
    {
        Ralriren.Apps.Shared.Logging.Logger.EnterPageLog("");
        InitializeComponent();

        settingsPageViewModel = new ViewModels.SettingsPageViewModel();
        settingsPageViewModel.Navigation = this.Navigation;


        this.BindingContext = settingsPageViewModel;
    }
    #endregion

    #region Page Events
    protected override void OnAppearing()
    {
        base.OnAppearing();
        settingsPageViewModel.OnAppearing();
    }
    #endregion


    #region UI events
    private void HomePagePickerTapped(object sender, EventArgs e)
    {
        // Unfocusing first makes the following Focus call a fresh focus change, even if the picker
        // already has focus.
        if (HomePagePicker.IsFocused) { HomePagePicker.Unfocus(); }
        HomePagePicker.Focus();
    }
    private void DistanceUnitPickerTapped(object sender, EventArgs e)
    {
        // Same unfocus-then-focus step as the home page picker.
        if (DistanceUnitPicker.IsFocused) { DistanceUnitPicker.Unfocus(); }
        DistanceUnitPicker.Focus();
    }
    #endregion
} 
