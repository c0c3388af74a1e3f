/*
 * Drives the login page. On its first appearance it fetches the client's login settings once and
 * uses them to show or hide the email form and three single sign-on buttons, and to label those
 * buttons. Email login goes through App.Authentication.Login; in demo mode it only stores the
 * credential. Each sign-on button calls AzureADLogin with its own slot's application and tenant
 * ids. Both paths end in OpenMainPage, which loads settings, registers push notifications,
 * replaces the application's main page and pops navigation. StartCommand and EndCommand bracket
 * each server operation, with EndCommand always in a finally block.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.Services;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using OneSignalSDK.DotNet;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// View model for the login page. The client's login settings decide whether the email login
    /// and up to three Azure AD buttons are shown. A good login opens the main menu.
    /// </summary>
    public class LoginPageViewModel : PageViewModel
    {
        /// <summary>
        /// The client's login settings, read once when the page first appears.
        /// </summary>
        ChipmunkLoginSettings loginSettings;

        /// <summary>
        /// Must be set before a login succeeds, because OpenMainPage calls PopToRootAsync on it.
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Each getter builds a new Command on every read. None is given a can-execute check, so
        /// the commands never report themselves disabled.
        /// </summary>
        public ICommand Help => new Command(HelpCommand);
        public ICommand SendFeedback => new Command(SendFeedbackCommand);
        public ICommand AzureAD1Login => new Command(AzureAD1LoginCommand);
        public ICommand AzureAD2Login => new Command(AzureAD2LoginCommand);
        public ICommand AzureAD3Login => new Command(AzureAD3LoginCommand);
        public ICommand Login => new Command(LoginCommand);
        public ICommand CreateAccount => new Command(CreateAccountCommand);
        public ICommand EntryTextChanged => new Command(EntryTextChangedCommand);
        public ICommand PasswordReset => new Command(PasswordResetCommand);

        /// <summary>
        /// email and password feed both EntryTextChangedCommand and LoginCommand. Only demo mode
        /// URL-encodes the password, and only for storage.
        /// </summary>
        public string email
        {
            get => Get<string>();
            set => Set(value);
        }

        public string password
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// A message shown once when the page next appears (set after a password change).
        /// </summary>
        public string autofillMessage { get; set; }

        public string AzureADLogin1Text
        {
            get => Get<string>();
            set => Set(value);
        }

        public string AzureADLogin2Text
        {
            get => Get<string>();
            set => Set(value);
        }

        public string AzureADLogin3Text
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The visibility flags start false, so the sign-on buttons stay hidden in demo mode and
        /// whenever the settings fetch fails.
        /// </summary>
        public bool AzureAD1LoginVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool AzureAD2LoginVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool AzureAD3LoginVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool EmailLoginVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool LoginEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string LoginErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The given error is shown from the first display and is cleared at the start of the next
        /// login attempt.
        /// </summary>
        public LoginPageViewModel(string error)
        {
            LoginErrorMessage = error;
            // Email login is shown until the client's settings say otherwise.
            EmailLoginVisible = true;
        }

        /// <summary>
        /// The one-time message is shown first and then cleared. LoginEnabled is recomputed next,
        /// because the fields may already hold values. The settings are loaded last.
        /// </summary>
        public async Task OnAppearing()
        {
            if (!string.IsNullOrEmpty(autofillMessage))
            {
                await UIUtil.InfoPrompt(Translations.Success, autofillMessage);
                autofillMessage = "";
            }
            EntryTextChangedCommand();

            // loginSettings stays null in demo mode and after a failed fetch, so in those cases
            // the fetch is tried again on every appearance. After a successful fetch the settings
            // are never read again.
            if (loginSettings == null)
            {
                await LoadLoginSettings();
            }
        }

        async Task LoadLoginSettings()
        {
            // Demo mode has no server: email login only.
            if (XamSettings.DemoMode)
            {
                return;
            }

            // The demo-mode return comes before StartCommand, so there is nothing to end in that
            // case. Otherwise finally always pairs this call with EndCommand.
            StartCommand();
            try
            {
                loginSettings = await App.BPInfoService.GetChipmunkLoginSettings();

                EmailLoginVisible = loginSettings.EmailLoginEnabled;
                AzureAD1LoginVisible = loginSettings.SSO1Enabled;
                AzureAD2LoginVisible = loginSettings.SSO2Enabled;
                AzureAD3LoginVisible = loginSettings.SSO3Enabled;
                // A null or empty button text from the server falls back to the generic Azure AD
                // label. The same rule applies to slots 2 and 3.
                AzureADLogin1Text = string.IsNullOrEmpty(loginSettings.SSO1ButtonText) ? Translations.AzureADLogin : loginSettings.SSO1ButtonText;
                AzureADLogin2Text = string.IsNullOrEmpty(loginSettings.SSO2ButtonText) ? Translations.AzureADLogin : loginSettings.SSO2ButtonText;
                AzureADLogin3Text = string.IsNullOrEmpty(loginSettings.SSO3ButtonText) ? Translations.AzureADLogin : loginSettings.SSO3ButtonText;
            }
            catch (Exception ex)
            {
                // Without the settings the email login stays available.
                Util.LogError("GetChipmunkLoginSettings", ex);
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// Called from the entries' text-changed command and from OnAppearing. Both fields must be
        /// non-empty; whitespace counts as filled.
        /// </summary>
        protected void EntryTextChangedCommand()
        {
            LoginEnabled = !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password);
        }

        /// <summary>
        /// async void, so any exception could not reach a caller; the catch here shows it to the
        /// user instead. The early returns inside try still run finally, so EndCommand always
        /// follows StartCommand.
        /// </summary>
        protected async void LoginCommand()
        {
            StartCommand();
            try
            {
                // Clears the error left by any earlier attempt before this one starts.
                LoginErrorMessage = "";
                if (XamSettings.DemoMode)
                {
                    // Demo mode signs in without the server; the credential is kept like a real one.
                    await CredentialStore.StoreAsync(Constants.Get.ServiceName, new UserCredential(email, HttpUtility.UrlEncode(password)));
                }
                else
                {
                    // With no connection the attempt stops before any server call and shows a
                    // message.
                    if (!await Util.HasInternet())
                    {
                        LoginErrorMessage = Translations.PleaseCheckInternet;
                        return;
                    }

                    // A wrong email or password returns false, shown as LoginFailed.
                    if (!await App.Authentication.Login(email, password, Translator.GetDefaultLanguageId()))
                    {
                        Logger.Log("LoginAttempt", "Failed");
                        LoginErrorMessage = Translations.LoginFailed;
                        return;
                    }
                    // Only the server path removes the LoginMethod entry; demo mode leaves it as
                    // it was.
                    SecureStorage.Remove("LoginMethod");
                }

                Logger.Log("LoginAttempt", "Success");
                await OpenMainPage();
            }
            catch (Exception ex)
            {
                Util.LogError("LoginPageViewModel.Login", ex);
                // The exception's own message is shown to the user as it is.
                LoginErrorMessage = ex.Message;
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// loginSettings is null until the settings load. The ?. stops a tap made before then from
        /// throwing here; it passes null ids on to AzureADLogin.
        /// </summary>
        protected async void AzureAD1LoginCommand()
        {
            await AzureADLogin(loginSettings?.ApplicationID1, loginSettings?.TenantID1);
        }

        protected async void AzureAD2LoginCommand()
        {
            await AzureADLogin(loginSettings?.ApplicationID2, loginSettings?.TenantID2);
        }

        protected async void AzureAD3LoginCommand()
        {
            await AzureADLogin(loginSettings?.ApplicationID3, loginSettings?.TenantID3);
        }

        /// <summary>
        /// Signs in with Azure AD and hands the token to the server.
        /// </summary>
        async Task AzureADLogin(string clientId, string tenantId)
        {
            StartCommand();
            try
            {
                LoginErrorMessage = "";
                if (!await Util.HasInternet())
                {
                    LoginErrorMessage = Translations.PleaseCheckInternet;
                    return;
                }

                // A new AuthService is built for each attempt, using the ids of the slot that was
                // tapped.
                var authService = new AuthService(clientId: clientId, tenantId: tenantId);
                if (!await authService.SignInAsync())
                {
                    Logger.Log("AzureADLoginAttempt", "Failed");
                    LoginErrorMessage = Translations.LoginFailed;
                    return;
                }

                // The sign-in leaves the token and the login method in secure storage;
                // SSOTokenLogin keeps the account the server answers with as the saved login.
                string accessToken = await SecureStorage.GetAsync("AccessToken");
                // The result of this call is not checked. A failure that throws ends up in the
                // catch below and is shown as an error.
                await App.BPInfoService.SSOTokenLogin(Translator.GetDefaultLanguageId(), accessToken);

                Logger.Log("AzureADLoginAttempt", "Success");
                await OpenMainPage();
            }
            catch (Exception ex)
            {
                Util.LogError("LoginPageViewModel.AzureADLogin", ex);
                LoginErrorMessage = ex.Message;
            }
            finally
            {
                EndCommand();
            }
        }

        /// <summary>
        /// The steps the splash page takes after a good saved login, then the main menu.
        /// </summary>
        async Task OpenMainPage()
        {
            // Demo mode skips all server work and goes straight to the main menu.
            if (!XamSettings.DemoMode)
            {
                await XamSettings.LoadChipmunkSettingsFromAPI();

                // Push registration runs only when OneSignal has been initialized and client
                // information is present.
                if (XamSettings.OneSignalInitialized && XamSettings.HasClientInfo)
                {
                    Guid subscriberGuid = await XamSettings.GetSubscriberGuid(true);
                    // An empty guid skips the OneSignal login and is not saved, but the district
                    // subscription below still runs.
                    if (subscriberGuid != Guid.Empty)
                    {
                        OneSignal.Login(subscriberGuid.ToString());
                        XamSettings.SubscriberGuid.Set(subscriberGuid);
                    }

                    await OneSignalUtilities.SubscribeToDistrict();
                }

                if (XamSettings.UsesNewETAs)
                {
                    await App.SafetyCheckTrackerSettings();
                }
            }

            // SignedIn is set before the page swap, so code that runs when the new main page loads
            // already sees the user as signed in.
            XamSettings.SignedIn.Set(true);
            // The main page is replaced first, and then the navigation stack this view model was
            // given is popped to its root.
            Application.Current.MainPage = new MasterMenuPage();
            await Navigation.PopToRootAsync();
        }

        protected async void CreateAccountCommand()
        {
            await UIUtil.LaunchPage(new CreateAccountPage(), false);
        }

        protected async void PasswordResetCommand()
        {
            // Pre-fills the reset page with the email typed so far, which may be empty.
            await UIUtil.LaunchPage(new SendVerificationCodePage() { email = email }, false);
        }

        protected async void SendFeedbackCommand()
        {
            // The page name tells the feedback page where it was opened from.
            await UIUtil.LaunchPage(new FeedbackPage("LoginPage"), false);
        }

        protected async void HelpCommand()
        {
            await Util.LaunchHelp("LoginPage");
        }
    }
}
