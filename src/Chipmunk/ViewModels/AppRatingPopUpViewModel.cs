/*
 * Runs a rating pop-up. A star value above zero enables sending. Sending checks for internet and,
 * outside demo mode, posts a RatingSubmission whose Data holds serialized form, device and
 * settings details. It then sets GetRaingVisbilityStatus to 1 for ratings below 4, or to 2 for
 * higher ratings. The 2 path also asks the platform's in-app review to run and closes the modal if
 * it launched or was skipped. OnAppearing fills the email used by the submission, and every path
 * out of the pop-up goes through the static, re-entry-guarded Close.
 */
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Models;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using OneSignalSDK.DotNet;
using Plugin.Maui.AppRating;

namespace Chipmunk.ViewModels
{
    class AppRatingPopUpViewModel : PageViewModel
    {
        // App rating implementation
        private readonly IAppRating _appRating;
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Set only by OnAppearing, so a submission sent before it completes carries a null email
        /// in both the Email field and the form data.
        /// </summary>
        private string Email;

        // For primary rating
        public int AppRatingValue { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Starts false in the constructor and is only ever switched to true, by OnRatingChanged.
        /// </summary>
        public bool IsSendReviewEnabled { get { return Get<bool>(); } set { Set(value); } }

        // For secondary rating
        public int GetRaingVisbilityStatus { get { return Get<int>(); } set { Set(value); } }

        // Commands
        public ICommand SendReview => new Command(SendRatingCommand);
        /// <summary>
        /// Like SendReview, each read of these expression-bodied properties builds a new Command
        /// instance.
        /// </summary>
        public ICommand GoToFeedback => new Command(GoToFeedbackCommand);
        public ICommand GoToAppStoreReview => new Command(GoToAppStoreReviewCommand);

        public AppRatingPopUpViewModel()
        {
            this.IsSendReviewEnabled = false;
            this.GetRaingVisbilityStatus = 0;
            // The plugin's default instance, used only by GoToAppStoreReviewCommand to open the
            // store page.
            _appRating = AppRating.Default;
        }

        public async Task OnAppearing()
        {
            this.Email = await XamSettings.GetEmail();
        }

        /// <summary>
        /// Static, so it is shared by every instance: a Close that starts while another is still
        /// awaiting CloseModal returns at once and closes nothing.
        /// </summary>
        private static bool _isClosing; // Prevent multiple simultaneous closes

        public static async Task Close()
        {
            if (_isClosing)
                return;

            _isClosing = true;
            try
            {
                await UIUtil.CloseModal();
            }
            finally
            {
                // Reset in finally so that a CloseModal that throws does not block every later
                // close.
                _isClosing = false;
            }
        }

        /// <summary>
        /// A rating of zero or less leaves the flag as it is. It is never turned back off here, so
        /// lowering the rating keeps sending enabled.
        /// </summary>
        public void OnRatingChanged(int newRating)
        {
            if (newRating > 0)
            {
                this.IsSendReviewEnabled = true;
            }
        }

        #region Protected Methods

        protected RatingSubmission CreateFeedback()
        {
            // Client falls back to ClientCode only when QuickCode is null or empty.
            var feedback = new RatingSubmission
            {
                Rating = this.AppRatingValue,
                Client = string.IsNullOrEmpty(XamSettings.QuickCode) ? XamSettings.ClientCode : XamSettings.QuickCode,
                AppVersion = AppVersion.GetCurrentAppVersion().DisplayString,
                Email = this.Email,
                Platform = DeviceInfo.Current.Platform.ToString(),
                App = Chipmunk.Models.Constants.Get.ServiceName
            };

            var debugData = new Dictionary<string, object>
            {
                { "Form Information", ParseForm() },
                { "Device Information", LoadDebugInformation() },
                { "XamSettings", XamSettings.ToDebugDictionary() }
            };

            // Either branch writes the same key, so the JSON always has a ChipmunkUserSettings
            // entry, holding HasValue False when no tracker data is loaded.
            if(App.trackerSettings == null || App.trackerSettings.data == null)
            {
                debugData.Add("ChipmunkUserSettings", new Dictionary<string, string> { { "HasValue", "False" } });

            }
            else
            {
                debugData.Add("ChipmunkUserSettings", App.trackerSettings.data);
            }

            // The whole debug dictionary travels as one JSON string in Data.
            feedback.Data = JsonConvert.SerializeObject(debugData);

            return feedback;
        }

        protected Dictionary<string, string> ParseForm()
        {
            return new Dictionary<string, string>
            {
                { "Rating", this.AppRatingValue.ToString() },
                { "Email", this.Email }
            };
        }

        protected Dictionary<string, string> LoadDebugInformation()
        {
            // Virtual is "True" only for DeviceType.Virtual; Physical and any other device type
            // both give "False".
            var debugInformation = new Dictionary<string, string>
            {
                { "Model", DeviceInfo.Current.Model },
                { "Manufacturer", DeviceInfo.Current.Manufacturer},
                { "Name", DeviceInfo.Current.Name },
                { "OS Version", DeviceInfo.Current.VersionString },
                { "Idiom", DeviceInfo.Current.Idiom.ToString() },
                { "Platform", DeviceInfo.Current.Platform.ToString() },
                { "Virtual", DeviceInfo.Current.DeviceType switch {
                    DeviceType.Physical => "False",
                    DeviceType.Virtual => "True",
                    _ => "False"
                }},
                { "OneSignal Notifications Enabled", OneSignal.User.PushSubscription.OptedIn ? "True" : "False" }
            };
            return debugInformation;
        }
        #endregion


        #region Commands

        /// <summary>
        /// StartCommand and EndCommand bracket the whole send, and EndCommand sits in finally, so
        /// it still runs after the no-internet early return.
        /// </summary>
        protected async void SendRatingCommand()
        {
            StartCommand();

            try
            {
                var hasInternet = await Util.HasInternet();
                if (!hasInternet)
                {
                    Logger.Log("SendRatingClickedCommand", "NoInternet");
                    await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);

                    return;
                }

                // Demo mode skips only the network submission; the stage change and review request
                // below still happen.
                if (!XamSettings.DemoMode)
                {
                    var feedback = this.CreateFeedback();

                    await App.API2Service.SubmitRating(feedback);
                }

                //Check if moving to secondary stage rating
                if(this.AppRatingValue < 4)
                {
                    // Any rating below 4 gives status 1; for example, 3 gives 1, while 4 or 5
                    // gives 2 in the else branch.
                    this.GetRaingVisbilityStatus = 1;
                }
                else
                {
                    this.GetRaingVisbilityStatus = 2;

                    //Scecondary Rating request
                    var reviewStatus = await Maui.InAppReviews.InAppReview.Current.RequestAsync();

                    // Any other review status leaves the pop-up open with status 2.
                    var close = reviewStatus == Maui.InAppReviews.ReviewStatus.Launched || reviewStatus == Maui.InAppReviews.ReviewStatus.Skipped;
                    if (close)
                        await AppRatingPopUpViewModel.Close();
                }

            }
            catch (OperationCanceledException opCanceled)
            {
                // A cancelled review request is logged only, with no prompt, and the finally block
                // still ends the command.
                Logger.Error("SendRatingClickedCommand_InAppReview", opCanceled);
                return;
            }
            catch (Exception ex)
            {
                Logger.Log("SendRatingClickedCommand", "Error");
                Ralriren.Apps.Shared.Logging.Logger.Error("SendRatingClickedCommand_Error", ex);
                await UIUtil.ExpandableInfoPrompt(
                    Translations.Error,
                    Translations.ErrorSubmitting,
                    ex.Message
                );
            }
            finally
            {
                EndCommand();
            }
        }

        protected async void GoToFeedbackCommand()
        {
            StartCommand();
            await AppRatingPopUpViewModel.Close();

            // The 200 ms pause sits between closing the modal and launching FeedbackPage.
            await Task.Delay(200);
            await UIUtil.LaunchPage(new FeedbackPage("AppRatingView"), false);
            EndCommand();
        }

        protected async void GoToAppStoreReviewCommand()
        {
            await StartCommandAndBlockInput();
            if (!XamSettings.DemoMode)
            {
                // Outside demo mode, the rating-modal setting is switched off before the store
                // page is requested.
                XamSettings.AppRatingModalEnabled.Set(false);
            }

            // The store call is marshalled onto the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await _appRating.PerformRatingOnStoreAsync("com.example.parentapp", "APP_STORE_ID", "");
            });            

            await AppRatingPopUpViewModel.Close();
            // The status goes back to 0 only after the close is awaited.
            GetRaingVisbilityStatus = 0;
            EndCommand();

        }
        #endregion

    }
}
