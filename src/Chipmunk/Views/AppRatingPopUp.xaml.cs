/*
 * Shows a full-screen rating prompt whose content slides up from below while a black backdrop
 * fades in, then slides back down with the backdrop fading out before the page closes. The
 * constructor sets a view model as the binding context and forwards star-rating changes to it. The
 * entrance animation runs on first load. A tap waits for the exit animation before the view model
 * closes the page.
 */
using Chipmunk.ViewModels;

namespace Chipmunk.Views;

public partial class AppRatingPopUp : ContentPage
{
    private readonly AppRatingPopUpViewModel appRatingPopUpViewModel;

    public AppRatingPopUp()
	{
        InitializeComponent();
        Loaded += Modal_Loaded;

        Ralriren.Apps.Shared.Logging.Logger.EnterPageLog();

        NavigationPage.SetHasNavigationBar(this, false);
        appRatingPopUpViewModel = new AppRatingPopUpViewModel()
        {
            Navigation = this.Navigation
        };
        BindingContext = appRatingPopUpViewModel;
        CustomRatingView.RatingChanged += OnRatingChanged;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await appRatingPopUpViewModel.OnAppearing();
    }

    private void OnRatingChanged(object sender, int rating)
    {
        if (BindingContext is AppRatingPopUpViewModel appRatingPopUpViewModel)
        {
            appRatingPopUpViewModel.OnRatingChanged(rating);
        }
    }

    private void Modal_Loaded(object sender, EventArgs e)
    {
        // Unsubscribing means the entrance animation plays only on the first load.
        Loaded -= Modal_Loaded;

        PoppingIn();
    }

    public void PoppingIn()
    {
        // The measured content height is the starting offset, so the content begins fully below
        // its resting place.
        var windowHeight = Content.Measure(Window.Width, Window.Height).Height;
        Content.TranslationY = windowHeight;

        this.Animate("Background",
        (v) => Background = new SolidColorBrush(Colors.Black.WithAlpha((float)v)),
        0, 0.70,
        rate: 32, length: 350,
        easing: Easing.CubicOut,
        finished: (v, k) => Background = new SolidColorBrush(Colors.Black.WithAlpha(0.7f)));


        // v runs from 0 to the height, so the translation falls from the height to 0. For example,
        // with height 600 and v 150, the translation is 450.
        this.Animate("Content",
            (v) => Content.TranslationY = (int)(windowHeight - v),
            0, windowHeight,
            rate: 16, length: 500,  // Animate for 500ms with a 16ms frame rate
            easing: Easing.CubicInOut,
            finished: (v, k) => Content.TranslationY = 0
        );
    }

    public Task PoppingOut()
    {
        var done = new TaskCompletionSource();
        var windowHeight = Content.Measure(Window.Width, Window.Height).Height;

        this.Animate("Background",
          (v) => Background = new SolidColorBrush(Colors.Black.WithAlpha((float)v)),
          0.70, 0,
          rate: 32, length: 350,
          easing: Easing.CubicIn,
          finished: (v, k) => Background = new SolidColorBrush(Colors.Black.WithAlpha(0)));

        // v runs from the height to 0, so the translation rises from 0 to the height, sliding the
        // content down. The finish callback pins it off-screen and completes the task.
        this.Animate("Content",
            (v) => Content.TranslationY = (int)(windowHeight - v),
            windowHeight, 0,
            length: 500, // Animate for 500ms with a 16ms frame rate
            easing: Easing.CubicInOut,
            finished: (v, k) =>
            {
                Content.TranslationY = windowHeight;
                done.TrySetResult();
            });

        // Callers await this task to know when the slide-out has finished.
        return done.Task;
    }

    private async void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        // Awaiting the exit animation keeps the page from closing mid-slide.
        await PoppingOut();
        await AppRatingPopUpViewModel.Close();
    }
}
