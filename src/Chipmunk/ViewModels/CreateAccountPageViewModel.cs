using System.Windows.Input;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Models;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Ralriren.Apps.Shared.Web;
using Chipmunk.ETA;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Microsoft.Maui.Controls.Xaml;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// Handles the create account page
    /// </summary>
    public class CreateAccountPageViewModel : PageViewModel
    {
        /// <summary>
        /// The requirements for passwords (from the server)
        /// </summary>
        PasswordRequirements? requirements;

        /// <summary>
        /// The navigation stack
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Gets the create account command
        /// </summary>
        public ICommand CreateAccount => new Command(CreateAccountCommand);

        /// <summary>
        /// Gets the cancel command
        /// </summary>
        public ICommand Cancel => new Command(CancelCommand);

        /// <summary>
        /// Gets the send feedback command
        /// </summary>
        public ICommand SendFeedback => new Command(SendFeedbackCommand);

        /// <summary>
        /// Gets the help command
        /// </summary>
        public ICommand Help => new Command(HelpCommand);

        /// <summary>
        /// Entry text has been changed
        /// </summary>
        public ICommand EntryTextChanged => new Command(EntryTextChangedCommand);

        /// <summary>
        /// Gets or sets the email
        /// </summary>
        public string email
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string password
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the password confirmation
        /// </summary>
        public string confirmPassword
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the error messsage
        /// </summary>
        public string errorMessage
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets whether the error message is visible
        /// </summary>
        public string errorMessageVisible
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets whether the create account button is enabled
        /// </summary>
        public bool CreateAccountEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the password requirements string
        /// </summary>
        public string? PasswordRequirements
        {
            get => Get<string>();
            set => Set(value);
        }
        private bool agreedToCollectionNotice { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateAccountPageViewModel"/> class.
        /// </summary>
        public CreateAccountPageViewModel()
        {
            // Clearing the message also sets its visibility to "false".
            SetErrorMessage("");
            CreateAccountEnabled = false;
            agreedToCollectionNotice = false;
        }

        /// <summary>
        /// Run upon appearing of the page to get password requirements
        /// </summary>
        public async Task OnAppearing()
        {
            try
            {
                this.requirements = await App.BPInfoService.GetPasswordRequirements();
                this.PasswordRequirements = this.requirements.GenerateRequirementDescription(Environment.NewLine);
            }
            catch (Exception x)
            {
                // A missing endpoint is expected on servers without this API, so it is logged as a
                // warning rather than an error. Either branch leaves requirements null below.
                if (x.Message.Contains("No HTTP resource was found that matches the request URI"))
                {
                    Logger.Warn("Password requirements API unavailable: " + XamSettings.ClientEndpointURL);
                }
                else
                {
                    Chipmunk.Utilities.Util.LogError("GetPasswordRequirements failed", x);
                }
                // The object and its description are both reset so the page shows no rules and
                // validation falls back to the server.
                this.requirements = null;
                this.PasswordRequirements = "";
            }
        }

        /// <summary>
        /// Called when text has been entered 
        /// </summary>
        protected void EntryTextChangedCommand()
        {
            // The button only needs a valid email and two non-empty passwords. Matching and
            // strength are checked when the command runs.
            CreateAccountEnabled = EmailUtil.IsValidEmail(email) && 
                !string.IsNullOrEmpty(password) && 
                !string.IsNullOrEmpty(confirmPassword);
        }

        /// <summary>
        /// Sets the error message to be displayed on the page (set blank to clear)
        /// </summary>
        /// <param name="msg">What to display (also clears)</param>
        public void SetErrorMessage(string msg)
        {
            errorMessage = msg;
            // Visibility is bound as the string "true" or "false", not a bool. Null, empty and
            // whitespace-only messages all hide the label.
            errorMessageVisible = (msg == null || string.IsNullOrWhiteSpace(msg)) ? "false" : "true";
        }

        /// <summary>
        /// Called when the user has indicated they want to create an account
        /// </summary>
        protected async void CreateAccountCommand()
        {
            StartCommand();
            try
            {
                // Connectivity is checked first so that no server call or notice prompt happens
                // while offline.
                if (!await Util.HasInternet())
                {
                    SetErrorMessage(Translations.PleaseCheckInternet);
                    Logger.Log("CreateAccountAttempt", errorMessage);
                    return;
                }

                if (!EmailUtil.IsValidEmail(email))
                {
                    SetErrorMessage(Translations.EmailIsInvalidFormat);
                    Logger.Log("CreateAccountAttempt", errorMessage);
                    return;
                }
                // An earlier message is cleared before the password checks so a stale error does
                // not linger.
                SetErrorMessage("");
                // password and confirmation must match
                if (password != confirmPassword)
                {
                    SetErrorMessage(Translations.PasswordsDoNotMatch);
                    Logger.Log("CreateAccountAttempt", errorMessage);
                    return;
                }

                // A null requirements value skips the client-side password check entirely, so the
                // server alone decides whether the password is acceptable.
                if (requirements != null)
                {
                    // A null or empty result means the password passes. Any other text is the
                    // message shown to the user.
                    var check = requirements.PasswordMeetsRequirements(password);
                    if (!string.IsNullOrEmpty(check))
                    {
                        Logger.Log("CreateAccountAttempt", "DidntMeetRequirements");
                        SetErrorMessage(check);
                        return;
                    }
                }

                // The notice is asked at most once per page instance. Choosing Cancel returns
                // before the flag is set, so the next attempt asks again; once agreed, later
                // retries skip the prompt.
                if (!agreedToCollectionNotice &&
                    !await Application.Current!.MainPage.DisplayAlert(
                        Translations.CollectionNotice,
                        Translations.CollectionNoticeContents,
                        Translations.IAgree, Translations.Cancel))
                {
                    return;
                }
                agreedToCollectionNotice = true;

                // A false return means the server rejected the request without throwing, and the
                // user sees a generic failure message.
                if (!await App.Authentication!.CreateAccount(email, password, Translator.GetDefaultLanguageId(), false))
                {
                    SetErrorMessage(Translations.FailedToCreateAccount);
                    Logger.Log("CreateAccountAttempt", errorMessage);
                    return;
                }

                try
                {
                    ((LoginPage)Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]).AutofillEmailAndPassword(email, password, "");
                    TrackerSettings.NeedsCreate = true;
                    Logger.Log("CreateAccountAttempt", "Success");
                }
                catch (Exception x)
                {
                    Chipmunk.Utilities.Util.LogError("Failed to AutofillEmailAndPassword after successful password change ", x);
                }
                
            }
            catch (BadResponseException x)
            {
                // The server's own message is shown to the user as is.
                SetErrorMessage(x.Message);
                Chipmunk.Utilities.Util.LogError(x);
                Logger.Log("CreateAccountAttempt", errorMessage);
                return;
            }
            catch (Exception x)
            {
                Chipmunk.Utilities.Util.LogError(x);
                SetErrorMessage(x.Message);
                Logger.Log("CreateAccountAttempt", errorMessage);
                return;
            }
            finally
            {
                EndCommand();
            }
            // This is reached only when the try block runs to the end. Every early return and
            // catch runs the finally block and then leaves, so failures keep the user on the page.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Called when the user has indicated the want to cancel
        /// </summary>
        protected void CancelCommand()
        {
            // The pop is not awaited, so the command returns before navigation finishes.
            Navigation.PopAsync();
        }

        /// <summary>
        /// Called when the user has indicated the want to send feedback
        /// </summary>
        protected async void SendFeedbackCommand()
        {
            await UIUtil.LaunchPage(new FeedbackPage("CreateAccountPage"), false);
        }

        /// <summary>
        /// Called when the user has indicated they want help
        /// </summary>
        protected async void HelpCommand()
        {
            await Util.LaunchHelp("CreateAccountPage");
        }
    }
}
