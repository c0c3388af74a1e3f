using Chipmunk.Controls;
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using System;
using Microsoft.Maui.Graphics;
#if IOS || MACCATALYST
using Foundation;
using UIKit;
#endif


namespace Chipmunk.Views;

public partial class QuickCodePage : ContentPage
{
    QuickCodePageViewModel quickCodePageViewModel;
    public QuickCodePage()
	{
        Logger.EnterPageLog();
        InitializeComponent();
        quickCodePageViewModel = new QuickCodePageViewModel(this);
        quickCodePageViewModel.Navigation = Navigation;
        BindingContext = quickCodePageViewModel;

    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await quickCodePageViewModel.OnAppearing();

    }

    private void ClientCodePickerTapped(object sender, EventArgs e)
    {
        if (ClientCodePicker.IsFocused)
        {
            ClientCodePicker.Unfocus();
        }

        ClientCodePicker.Focus();
    }

    protected override void OnDisappearing()
    {
        MAUIUtilities.ForceCollapseKeyboard(this);
        base.OnDisappearing();
    }

}
