/*
 * Builds a feedback page bound to a view model made from the page name and given this page's
 * navigation, forwards appearing to it, and scrolls to the bottom as text is edited.
 */
using System.Runtime.CompilerServices;
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Chipmunk.Models;

namespace Chipmunk.Views;

public partial class FeedbackPage : ContentPage
{
    private FeedbackPageViewModel feedbackPageViewModel;
    
    public FeedbackPage(String pageName)
    {
        Logger.EnterPageLog("");
        InitializeComponent();
        
        this.feedbackPageViewModel = new FeedbackPageViewModel(pageName);
        this.feedbackPageViewModel.Navigation = Navigation;

        this.BindingContext = this.feedbackPageViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        this.feedbackPageViewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        MAUIUtilities.ForceCollapseKeyboard(this);
        
        base.OnDisappearing();
    }

    private void Editor_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // A null old value means the text is being set for the first time, so only later edits
        // scroll; the scroll is not awaited.
        if (e.OldTextValue != null)
            this.MyScrollView.ScrollToAsync(0, this.MyScrollView.ContentSize.Height, true);
    }
}
