/*
 * Sets up a page bound to its own view model, hands page appearance to that view model, and takes
 * focus away from the chat input when a list item is tapped.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;

namespace Chipmunk.Views;

public partial class MessageTransportationPage : ContentPage
{
    MessageTransportationPageViewModel messageTransportationPageViewModel;

    public MessageTransportationPage()
    {
        Logger.EnterPageLog();
        InitializeComponent();
        // The same instance is kept in the field so OnAppearing can call it without casting
        // BindingContext.
        BindingContext = messageTransportationPageViewModel = new MessageTransportationPageViewModel();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The base handler runs before this await begins.
        await messageTransportationPageViewModel.OnAppearing();
    }

    public void OnListTapped(object sender, ItemTappedEventArgs e)
    {
        chatInput.UnFocusEntry();
    }
}
