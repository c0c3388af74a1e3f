using System;
using System.Threading.Tasks;
using Chipmunk.Models;
using Chipmunk.Services;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using OneSignalSDK.DotNet;

namespace Chipmunk.ViewModels
{
    /// <summary>
    /// Drives the splash screen. It runs the startup checks once, in order, and then replaces
    /// Application.Current.MainPage with the first real page. The private flags below record what
    /// those checks found, and the page choice at the end reads them.
    /// </summary>
    class SplashPageViewModel : Ralriren.Apps.Shared.ViewModels.PageViewModel
    {
        public INavigation Navigation { get; set; }

        public ImageSource ClientImage
        {
            get { return Get<ImageSource>(); }
            set { Set(value); }
        }

        public bool HasClientImage
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        bool EndpointGood { get; set; }

        bool SSOLoginFailed { get; set; }

        public SplashPageViewModel()
        {
            EndpointGood = false;
            HasClientImage = false;
            SSOLoginFailed = false;
        }

        public async Task OnAppearing()
        {
            // This runs outside the try block because it catches every exception itself. A bad
            // secure-storage read is dealt with here, before anything else touches stored
            // credentials.
            await CheckForCredentialCorruption();
            try
            {
                await XamSettings.UpdateAnalyticsSettings();

                // The prompt appears only while the device is not opted in. A user who declines is
                // asked again on the next launch, and the answer is written back as an explicit
                // opt-in or opt-out.
                if (!OneSignal.User.PushSubscription.OptedIn)
                {
                    try
                    {
                        bool bEnabled = await OneSignal.Notifications.RequestPermissionAsync(true);
                        if (bEnabled)
                        {
                            OneSignal.User.PushSubscription.OptIn();
                            Logger.Info("Startup: User opted into push notifs");
                        }
                        else
                        {
                            OneSignal.User.PushSubscription.OptOut();
                            Logger.Info("Startup: User opted out of push notifs");
                        }
                    }
                    catch (Exception ex)
                    {
                        Util.LogError("PromptForPushNotifications", ex);
                    }
                }

                Logger.Info($"Startup: Onesignal opt-in check done: {OneSignal.User.PushSubscription.OptedIn}");

                #region start page chooser

                // When offline, no endpoint test runs and no settings load. The page choice uses
                // only the first-startup flag.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Logger.Info("Startup: no internet");
                    if (XamSettings.FirstTimeStartup)
                    {
                        Application.Current.MainPage = new NavigationPage(new WelcomePage());
                    }
                    else
                    {
                        Application.Current.MainPage = new NavigationPage(new QuickCodePage());
                    }
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    // On first startup the endpoint test is skipped. EndpointGood keeps its
                    // constructor value of false, so the push login block below does not run.
                    if (!XamSettings.FirstTimeStartup)
                    {
                        Logger.Info("Startup: not first time. Checking endpoint.");
                        await TestEndpointConnection();
                        // Demo mode needs no endpoint, so only a live client's failed test stops
                        // here.
                        if (!EndpointGood && !XamSettings.DemoMode)
                        {
                            Logger.Info("Startup: Endpoint connection test failed");
                            Application.Current.MainPage = new NavigationPage(new QuickCodePage());
                            await Navigation.PopToRootAsync();
                            return;
                        }
                        else
                        {
                            if (!XamSettings.DemoMode)
                            {
                                var loadChipmunkSettings = RetrieveChipmunkSettings();
                                var loadClientImage = LoadClientImage();
                                var loadSsoLogin = ReloadSSOLogin();
                                var loadOidcLogin = ReloadOidcLogin();

                                // The four loads run at the same time. SSO and OIDC can both set
                                // SSOLoginFailed, so every load must finish before the page choice
                                // reads that flag.
                                await Task.WhenAll(loadClientImage, loadSsoLogin, loadOidcLogin, loadChipmunkSettings);
                                Logger.Info("Startup: Chipmunk settings, client image, and SSO/OIDC login done");

                            }
                            else
                            {
                                ClientImage = (OnPlatform<ImageSource>)Application.Current.Resources["bpvert"];
                                HasClientImage = true;
                                XamSettings.ChipmunkSettings.Set(ChipmunkSettings.DemoSettings);
                                Logger.Info("Startup: demo mode setup done.");
                            }
                        }
                    }

                    // Push login and district subscription need a passed endpoint test and stored
                    // client info. An empty subscriber GUID skips the login but still subscribes
                    // to the district.
                    if (XamSettings.OneSignalInitialized && XamSettings.HasClientInfo && EndpointGood)
                    {
                        Guid subscriberGuid = await XamSettings.GetSubscriberGuid();
                        Logger.Info($"Startup: subscriber {subscriberGuid} logging in and subscribing to district");
                        if (subscriberGuid != Guid.Empty)
                        {
                            OneSignal.Login(subscriberGuid.ToString());
                            XamSettings.SubscriberGuid.Set(subscriberGuid);
                        }

                        await OneSignalUtilities.SubscribeToDistrict();
                    }

                    // ClientImage is set only after a logo URI or demo image was built, so the
                    // 3-second pause happens only when there is a logo to show.
                    if (ClientImage != null)
                    {
                        Logger.Info("Startup: showing client image for 3 sec");
                        await Task.Delay(3000);
                    }
                    // SignedIn is cleared on every path and set to true only in the final branch,
                    // after all login and version checks pass.
                    XamSettings.SignedIn.Set(false);

                    if (XamSettings.FirstTimeStartup)
                    {
                        Logger.Info("Startup: first time startup");
                        Application.Current.MainPage = new NavigationPage(new WelcomePage());
                    }
                    else if ((!EndpointGood && !XamSettings.DemoMode) || SSOLoginFailed || !await Util.HasSavedLogin())
                    {
                        Application.Current.MainPage = new NavigationPage(new QuickCodePage());
                    }
                    else if (!await Util.TestSavedLogin())
                    {
                        Logger.Info("Startup: saved login test failed");
                        Application.Current.MainPage = new NavigationPage(new QuickCodePage());
                        // The code entry page becomes the root, and the login page with the error
                        // text is launched on top of it. The return skips PopToRootAsync, which
                        // would remove that login page.
                        await UIUtil.LaunchPage(new LoginPage(Translations.SorryErrorLogin, true));
                        return;
                    }
                    else if (!await Util.TestMinimumVersion())
                    {
                        Logger.Info("Startup: minimum version test failed");
                        Application.Current.MainPage = new NavigationPage(new QuickCodePage());
                        // This return also skips PopToRootAsync, leaving the new code entry page
                        // as the only page.
                        return;
                    }
                    else
                    {
                        Logger.Info("Startup: completed and everything OK.");
                        XamSettings.SignedIn.Set(true);
                        Application.Current.MainPage = new MasterMenuPage();
                    }

                    await Navigation.PopToRootAsync();
                }

                #endregion
            }
            catch (Exception ex)
            {
                Util.LogError(ex);
                // Any unexpected failure during startup falls back to the welcome page rather than
                // leaving the splash screen showing.
                Application.Current.MainPage = new NavigationPage(new WelcomePage());
                await Navigation.PopToRootAsync();
            }
        }

        async Task CheckForCredentialCorruption()
        {
            // If there is corruption in the securestorage, nothing works after first startup.
            try
            {
                _ = await SecureStorage.GetAsync(Constants.Get.ServiceName);
            }
            catch(Exception ex)
            {
                // The exception is matched by its message text, not its type. Only this one
                // failure deletes the preferences file so later reads can start fresh. Any other
                // failure is only logged.
                if(ex.Message.Contains("Javax.Crypto.AEADBadTagException"))
                {
                    Logger.Info("Deleting shared preferences due to Android setting corruption bug");
#if ANDROID
                    Microsoft.Maui.ApplicationModel.Platform.AppContext.DeleteSharedPreferences("com.busplanner.parent.microsoft.maui.essentials.preferences");
#endif
                }
                Logger.Error("SecureStorage validity test", ex);
            }
            Logger.Info("Startup: CredentialCorruptionCheck complete");
        }

        async Task LoadClientImage()
        {
            // Doesn't require login or clientconfig
            if (!await Util.HasInternet()) return;
            try
            {
                // HasClientImage is cleared before the endpoint check, so a missing endpoint or a
                // bad URI leaves it false. The early offline return above keeps whatever value it
                // had.
                HasClientImage = false;
                if (string.IsNullOrEmpty(XamSettings.ClientEndpointURL)) return;

                // Setup image src for start page
                string sLogoURI = BPInfoServiceClient.GetClientLogoURI(XamSettings.ClientEndpointURL, Constants.Get.RestPath, ofVert: true);
                ClientImage = ImageSource.FromUri(new Uri(sLogoURI));
                HasClientImage = true;
            }
            catch (Exception ex)
            {
                Util.LogError("LoadClientImage", ex);
            }
        }

        async Task TestEndpointConnection()
        {
            // Demo mode and offline both count as a failed test, without any network call.
            if (XamSettings.DemoMode || !await MAUIUtilities.HasInternet())
            {
                EndpointGood = false;
                return;
            }
            EndpointGood = await Util.TestEndpoint();

            Logger.Info("Startup: Endpoint connection test: " + EndpointGood);
        }

        async Task RetrieveChipmunkSettings()
        {
            await XamSettings.LoadChipmunkSettingsFromAPI();
        }

        async Task ReloadSSOLogin()
        {
            try
            {
                string loginMethod = await SecureStorage.GetAsync("LoginMethod");
                string ClientID = await SecureStorage.GetAsync("AzureSSOClientID");
                string TenantID = await SecureStorage.GetAsync("AzureSSOTenantID");

                // Silent Azure AD sign-in is tried only for the AzureADSSO method with a stored
                // client ID. The tenant ID is passed as read and may be null.
                if (!string.IsNullOrEmpty(loginMethod) && loginMethod == "AzureADSSO" &&
                    !string.IsNullOrEmpty(ClientID))
                {
                    try
                    {
                        var authService = new AuthService(clientId: ClientID, tenantId: TenantID);
                        var success = await authService.SignInSilentAsync();

                        // A successful silent sign-in is expected to leave a fresh AccessToken in
                        // secure storage. That token is then exchanged with the service.
                        if (success)
                        {
                            string _accessToken = await SecureStorage.GetAsync("AccessToken");
                            await App.BPInfoService.SSOTokenLogin(Translator.GetDefaultLanguageId(), _accessToken);
                        }
                        else
                        {
                            // A failed silent sign-in sends startup to the code entry page instead
                            // of the main menu.
                            SSOLoginFailed = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Util.LogError("ReloadSSOLogin", ex);
                        SSOLoginFailed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while reading secure storage are only logged here. They do not set
                // SSOLoginFailed, so startup goes on to the saved-login checks.
                Util.LogError("ReloadSSOLogin", ex);
            }
        }

        async Task ReloadOidcLogin()
        {
            try
            {
                string loginMethod = await SecureStorage.GetAsync("LoginMethod");

                // For the OIDC method, the stored access token is exchanged for a username and
                // password. Those are kept as the saved login that the later checks test.
                if (!string.IsNullOrEmpty(loginMethod) && loginMethod == "Oidc")
                {
                    try
                    {
                        string _accessToken = await SecureStorage.GetAsync("AccessToken");
                        var response = await App.BPInfoService.OidcTokenLogin(Translator.GetDefaultLanguageId(), _accessToken);

                        var cred = new UserCredential(response.Username, response.Password);
                        await CredentialStore.StoreAsync(Constants.Get.ServiceName, cred);
                    }
                    catch (Exception ex)
                    {
                        Util.LogError("ReloadoidcLogin", ex);
                        // Any OIDC exchange failure uses the same flag as SSO, sending startup to
                        // the code entry page.
                        SSOLoginFailed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.LogError("ReloadoidcLogin", ex);
            }
        }
    }
}
