/*
 * Binds a LoginPageViewModel to a MAUI login page. When the page is built with prefill on, it
 * loads the credential saved under the app's service name into the view model's email and password
 * each time the page appears, and then hands off to the view model's own appearing logic. The
 * keyboard is collapsed whenever the page is left.
 */
using System;
using System.Web;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Security;
using Ralriren.Apps.Shared.Utilities;
using Microsoft.Maui.Controls;

namespace Chipmunk.Views {
    public partial class LoginPage : ContentPage {
        public LoginPageViewModel loginPageViewModel;
        private bool prefillCredentials;

        public LoginPage(string error = "", bool PrefillCredentials = false) {
            Logger.EnterPageLog("");
            InitializeComponent();
            loginPageViewModel = new LoginPageViewModel(error);
            // The view model gets this page's navigation stack so it can push or pop pages itself.
            loginPageViewModel.Navigation = Navigation;
            BindingContext = loginPageViewModel;
            prefillCredentials = PrefillCredentials;
        }

        protected override async void OnAppearing() {
            if (prefillCredentials) {
                try {
                    UserCredential credential = await CredentialStore.RetreiveAsync(Constants.Get.ServiceName);
                    if (credential != null && credential.IsValid()) {
                        loginPageViewModel.email = credential.Username;
                        // The saved password is URL-decoded before it is shown.
                        loginPageViewModel.password = HttpUtility.UrlDecode(credential.Password);
                    }
                } catch (Exception ex) {
                    // Any failure is logged and the page still appears, just with empty fields.
                    Util.LogError("LoginPage.OnAppearing()", ex);
                }
            }
            base.OnAppearing();
            // This runs after any prefill has set the fields.
            await loginPageViewModel.OnAppearing();
        }

        public void AutofillEmailAndPassword(string email, string password, string autofillMessage) {
            loginPageViewModel.email = email;
            loginPageViewModel.password = password;
            loginPageViewModel.autofillMessage = autofillMessage;
            // Turning off prefill keeps a later OnAppearing from overwriting these autofilled
            // values with stored ones.
            prefillCredentials = false;
        }

        protected override void OnDisappearing() {
            MAUIUtilities.ForceCollapseKeyboard(this);
            base.OnDisappearing();
        }
    }
}
