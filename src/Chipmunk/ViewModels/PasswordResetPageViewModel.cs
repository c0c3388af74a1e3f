using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Controls;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// View model for the password reset page
    /// </summary>
    internal partial class PasswordResetPageViewModel : PageViewModel
    {
        /// <summary>
        /// The requirements to meet
        /// </summary>
        private PasswordRequirements requirements;

        /// <summary>
        /// The navigation the page belongs to
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Command that is thrown when any text on a page changes
        /// </summary>
        public ICommand EntryTextChanged => new Command(EntryTextChangedCommand);

        /// <summary>
        /// The command for when a user wants to resend Verification code
        /// </summary>
        public ICommand ResendVerificationCode => new Command(ResendVerificationCodeCommand);

        /// <summary>
        /// Command that is thrown when the user goes to updated their password(s)
        /// </summary>
        public ICommand ResetPassword => new Command(ResetPasswordCommand);

        /// <summary>
        /// The command for when the user cancels the attempt to reset their password
        /// </summary>
        public ICommand Cancel => new Command(CancelCommand);

        /// <summary>
        /// The command for when the user wants to send feedback
        /// </summary>
        public ICommand SendFeedback => new Command(SendFeedbackCommand);

        public ICommand Help => new Command(HelpCommand);

        public ICommand EntryTextVerificationCodeChanged => new Command(EntryTextVerificationCodeChangedCommand);

        /// <summary>
        /// The value of the verification code the user entered
        /// </summary>
        public string verificationCode
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The value of what entry on the page should be selected next
        /// </summary>
        public string NextEntryName
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The value of the new password the user entered
        /// </summary>
        public string newPassword1
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The value of the new confirm password the user entered
        /// </summary>
        public string newPassword2
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The email of the account whose password is being reset
        /// </summary>
        public string email
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The value of how to handle the reset password on the page
        /// </summary>
        public string ResetInstructions
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Whether or not to enable the ResetPassword button
        /// </summary>
        public bool setPasswordEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string PasswordRequirementsLabel { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public PasswordResetPageViewModel(string email)
        {
            // Grab the email from the LoginPage
            this.email = email;
            // UserName takes a copy of the email at construction time. Later changes to email do
            // not update it.
            UserName = email;

            // Default nothing is enabled
            setPasswordEnabled = false;

            // Update the reset instructions
            ResetInstructions = Translations.PasswordResetInstructions;

            // Notify the email has been sent
            NotifyEmailHasBeenSent();

            try
            {
                // Grab the requirements (run synchronously — constructor cannot be async)
                requirements = Task.Run(async () => await App.BPInfoService.GetPasswordRequirements()).Result;
                PasswordRequirementsLabel = requirements.GenerateRequirementDescription(Environment.NewLine);
            }
            catch (Exception e)
            {
                // The error is classified by the text of its message. If the server wording
                // changes, the error falls through to the generic logging branch.
                if (e.Message.Contains("No HTTP resource was found that matches the request URI"))
                {
                    // Graceful degradation - server running old deployed version which doesn't support password requirements
                    Logger.Warn("Password requirements API unavailable: " + (string)XamSettings.ClientEndpointURL);
                }
                else
                {
                    // We shouldn't let an exception here interrupt the user reseting their password
                    Util.LogError("GetPasswordRequirements failed", e);
                }

                // Null requirements turn off the local checks in ResetPasswordCommand. The server
                // then becomes the only validator, and its messages are parsed there.
                requirements = null;
                PasswordRequirementsLabel = "";
            }
        }

        /// <summary>
        /// Command for when the text in an text field changes
        /// </summary>
        protected void EntryTextChangedCommand()
        {
            // If neither value is empty, enable the reset password button
            setPasswordEnabled = !string.IsNullOrEmpty(verificationCode) && !string.IsNullOrEmpty(newPassword1) && !string.IsNullOrEmpty(newPassword2);
        }

        protected void EntryTextVerificationCodeChangedCommand()
        {
            // Filter verification code to only numbers
            string filteredVerificationCode = string.Concat(DigitsOnlyRegex().Matches(verificationCode ?? string.Empty).Cast<Match>().Select(m => m.Value));
            verificationCode = filteredVerificationCode;
        }

        /// <summary>
        /// Command for when the user wants to resend verification code
        /// </summary>
        protected async void ResendVerificationCodeCommand()
        {
            bool success = false;
            StartCommand();
            try
            {
                // A false return is reported as an unknown error.
                success = await App.Authentication.SendVerificationCode(email, "");
                Logger.Log("ReSendVerificationCode", success ? "Success" : "UnknownError");
                if (!success)
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.UnknownErrorOccurredMsg, Translations.Ok);
            }
            catch (Exception e)
            {
                if (e.Message.Contains("No subscribers found with the email"))
                {
                    Logger.Log("ReSendVerificationCode", "NoEmailFound");

                    // Report to user
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.NoAccountMatchingEmail, Translations.Ok);
                }
                else
                {
                    Logger.Log("ReSendVerificationCode", "UnknownError");

                    // Report to user
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.UnknownErrorOccurredMsg, Translations.Ok);
                }
            }

            EndCommand();

            if (success)
            {
                // The confirmation alert is shown only when the call returned true. An exception,
                // or a false result, shows an error alert instead.
                NotifyEmailHasBeenSent();
            }
        }

        protected async void NotifyEmailHasBeenSent()
        {
            // Notify the email has been sent
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.VerificationCodeSent.Replace("[email]", email), Translations.Ok);
        }


        /// <summary>
        /// Command for when the user wants to reset their password
        /// </summary>
        protected async void ResetPasswordCommand()
        {
            // Check for empty
            if (verificationCode.Length == 0)
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.EnterVerificationCode, Translations.Ok);
                Logger.Log("ResetPassword", "VerificationCodeEmpty");
                return;
            }

            // Show an error when the user tries to reset password, but the passwords don't match
            if (newPassword1 != newPassword2)
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.PasswordsDoNotMatch, Translations.Ok);
                Logger.Log("ResetPassword", "PasswordDontMatch");
                return;
            }

            // Check requirements
            if (requirements != null)
            {
                string error = requirements.PasswordMeetsRequirements(newPassword1);
                // An empty string means the password passed. Any other value is a message that is
                // shown to the user as it is.
                if (error != "")
                {
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, error, Translations.Ok);
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed");
                    return;
                }
            }

            // Valid, so let's send off the request and see what happens
            bool success = false;
            StartCommand();
            try
            {
                success = await App.Authentication.ChangePassword(email, newPassword1, verificationCode, "");
            }
            catch (Exception e)
            {
                string errorMessage;

                // These message fragments must match the server's error text exactly. Only the
                // first fragment that matches picks the localized alert.
                if (e.Message.Contains("No token found matching verificationCode"))
                {
                    Logger.Log("ResetPassword", "InvalidVerificationCode");
                    errorMessage = Translations.InvalidVerificationCode;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else if (e.Message.Contains("Passwords must be at least"))
                {
                    // Extract first number from error message
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed2");

                    int startInd = e.Message.IndexOf("Passwords must be at least");
                    // The code takes the fragment plus 10 more characters and splits on spaces.
                    // Word 5 is the number: for "Passwords must be at least 8 characters", words 0
                    // to 4 are the phrase, so word 5 is "8". Substring throws if fewer than 10
                    // characters follow the phrase.
                    string passwordLength = e.Message.Substring(startInd, "Passwords must be at least".Length + 10).Split(' ')[5];

                    errorMessage = Translations.PasswordsMustBeXCharacters.Replace("[min]", passwordLength);
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else if (e.Message.Contains("Passwords must have at least one non letter or digit character."))
                {
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed2");

                    errorMessage = Translations.PasswordsMustHaveSpecial;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else if (e.Message.Contains("Passwords must have at least one digit ('0'-'9')."))
                {
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed2");

                    errorMessage = Translations.PasswordsMustHaveDigit;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else if (e.Message.Contains("Passwords must have at least one uppercase ('A'-'Z')."))
                {
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed2");

                    errorMessage = Translations.PasswordsMustHaveUppercase;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else if (e.Message.Contains("Passwords must have at least one lowercase ('a'-'z')."))
                {
                    Logger.Log("ResetPassword", "PasswordRequirementsFailed2");

                    errorMessage = Translations.PasswordsMustHaveLowercase;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
                else
                {
                    // Unknown error
                    Logger.Log("ResetPassword", "UnknownError");

                    Util.LogError("Failed to change password.", e);

                    errorMessage = Translations.UnknownErrorOccurredMsg;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(Translations.SetPassword, errorMessage, Translations.Ok);
                }
            }

            // EndCommand runs only after any error alert has been dismissed. It sits outside a
            // finally, so an exception thrown by the alert itself would skip it.
            EndCommand();

            if (success)
            {
                try
                {
                    // Pop up a success message
                    ((LoginPage)Navigation.NavigationStack[Navigation.NavigationStack.Count - 3]).AutofillEmailAndPassword(email, newPassword1, Translations.PasswordChanged);
                    Logger.Log("ResetPassword", "Success");
                }
                catch (Exception e)
                {
                    Util.LogError("Failed to AutofillEmailAndPassword after successful password change ", e);
                    Logger.Log("ResetPassword", "Success - error autofilling");
                }

                // The intermediate page is removed first, so that the pop lands directly on
                // LoginPage.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Command for when the user cancels the attempt to reset their password
        /// </summary>
        protected void CancelCommand()
        {
            // The pop is not awaited, so the command returns before the navigation has finished.
            Navigation.PopAsync();
        }

        /// <summary>
        /// Command for when the user wants to send feedback
        /// </summary>
        protected async void SendFeedbackCommand()
        {
            // Launch dialog to open an email
            await UIUtil.LaunchPage(new FeedbackPage("PasswordResetPage"), false);
        }

        /// <summary>
        /// Launch the help page
        /// </summary>
        protected async void HelpCommand()
        {
            await Util.LaunchHelp(nameof(PasswordResetPage));
        }

        /// <summary>
        /// The pattern "\d+" matches runs of digits. DigitsOnlyRegex keeps those runs and drops
        /// everything in between.
        /// </summary>
        [GeneratedRegex("\\d+", RegexOptions.Compiled)]
        private static partial Regex DigitsOnlyRegex();
    }
}
