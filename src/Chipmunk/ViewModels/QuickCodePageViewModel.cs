/*
 * Lets the user pick a client, either by typing a quick code or by choosing a client code from a
 * list loaded from the server, then verifies it and moves on to the login page. The constructor
 * loads the list and restores a saved client code or quick code. Verify and a client-code change
 * each run an AccessCodeVerifier and store its result in AccessCodeResult. Next reads that result,
 * checks the endpoint and any disclaimer, and saves the choice to settings. The quick code and the
 * client code exclude each other: setting one clears the other, and the VerifyingSavedCode flag
 * lasts for only one verification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Services;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Ralriren.Apps.Shared.Localization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Chipmunk.ViewModels
{
	public class QuickCodePageViewModel : PageViewModel
	{
		Page parentPage;
		/// <summary>
		/// Set while a code restored from settings is being verified, so that verifying it does not
		/// hide the back button or sign the user out; each verify command clears it in its finally
		/// block.
		/// </summary>
		bool VerifyingSavedCode;

		public INavigation Navigation { get; set; }
		public ICommand Verify => new Command(VerifyCommand);
		public ICommand Next => new Command(NextCommand);
		public ICommand QuickCodeTextChanged => new Command(QuickCodeTextChangedCommand);
		public ICommand ClientCodeChanged => new Command(ClientCodeChangedCommand);
		public ICommand SendFeedback => new Command(SendFeedbackCommand);
		public ICommand Help => new Command(HelpCommand);
		public AccessCodeVerificationResult AccessCodeResult { get; set; }
		public bool QuickCodeVerified
        {
			get => Get<bool>();
			set => Set(value);
        }
		public bool VerifyEnabled
        {
			get => Get<bool>();
			set => Set(value);
        }
		public ObservableCollection<string> ClientCodes
        {
			get => Get<ObservableCollection<string>>();
			set => Set(value);
        }
		public string ClientCodeChosen
		{
			get => Get<string>();
			set => Set(value);
		}
		public string QuickCode
		{
			get => Get<string>();
			set => Set(value);
		}
		public string ValidationMessage 
		{ 
			get => Get<string>();
			set => Set(value);
		}
		public bool ShowValidationMessage 
		{ 
			get => Get<bool>();
			set => Set(value);
		}
		public Color ValidationMessageColor 
		{ 
			get => Get<Color>();
			set => Set(value);
		}

		public QuickCodePageViewModel(Page parent)
		{
			parentPage = parent;
			QuickCodeVerified = false;
			VerifyEnabled = false;
			ShowValidationMessage = false;
			AccessCodeResult = new AccessCodeVerificationResult();
			LoadClientCodes();
			ClientCodeChosen = "";
		}

		public async Task OnAppearing()
		{
			ETA.ETARefresher.KillLoop();
		}

        /// <summary>
        /// The internet check comes before StartCommand, so returning early there needs no
        /// EndCommand. Every return inside the try still reaches EndCommand through finally.
        /// </summary>
        protected async void NextCommand()
        {
			if (!await MAUIUtilities.HasInternet())
			{
				await Application.Current.MainPage.DisplayAlert(Translations.Error, Translations.PleaseCheckInternet, Translations.Ok);
				return;
			}

			StartCommand();

			try 
			{ 
				ETA.ETARefresher.KillLoop();
				App.CredentialCheckEnabled = false;

				//detect demo mode from quick code rather than server call
				XamSettings.DemoMode.Value = XamSettings.DemoQuickCodes.Contains(QuickCode.ToLower());
				if (XamSettings.DemoMode)
				{
					//toggle etas between old and new for demo mode
					XamSettings.UsesNewETAs.Value = QuickCode.ToLower().Contains("radius");
				} // do not change ETA type when not in demo mode

				// This must run before the settings are overwritten further down, because it
				// compares the newly verified endpoint with the endpoint saved earlier. A
				// difference means the user is moving to another client, so the saved password is
				// deleted.
				bool ChangingClient = AccessCodeResult.ClientEndpoint.ClientEndpointUrl != (string)XamSettings.ClientEndpointURL;
				bool NewClientValid = await ChipmunkMigrator.CheckIfChangingClients(AccessCodeResult); //Validates client supports mobile version being used, and if OS is latest / has deprecation notice.
				if (ChangingClient) // delete saved password if users migrates to new client
				{
					await Ralriren.Apps.Shared.Security.CredentialStore.DeleteAsync(Constants.Get.ServiceName);
				}

				if (XamSettings.DemoMode)
					await OneSignalUtilities.UnsubscribeFromDistrictGeneralNotices();

				// make sure that if successful, the login page reset the clientcode in settings
				if (!XamSettings.DemoMode)
				{
					// Outside demo mode an unsupported client stops here, and the verifier's error
					// text is shown in red.
					if (!NewClientValid)
					{
						ValidationMessage = AccessCodeResult.AccessCodeError;
						ValidationMessageColor = Colors.Red;
						ShowValidationMessage = true;
						return;
					}
					
					// Test endpoint response before user tries to Log In
					try
					{
						bool IsEndPointValid = await Util.TestEndpoint(null);
						if (!IsEndPointValid)
						{
							ErrorMsg = Translations.ServerDownTryAgainLater;
							ValidationMessage = ErrorMsg;
							ValidationMessageColor = Colors.Red;
							ShowValidationMessage = true;
							return;
						}

						string disclaimer = await App.BPInfoService.GetClientDisclaimer(Translator.GetDefaultLanguageId());
						if (!string.IsNullOrEmpty(disclaimer))
						{
							// A non-empty disclaimer must be accepted before going on; choosing
							// Cancel returns without saving anything.
							var agreed = await Application.Current.MainPage.DisplayAlert(
					Translations.DisclaimerTitle, disclaimer, Translations.IAgree, Translations.Cancel);

							if (!agreed)
							{
								return;
							}
						}
					}
					catch (Exception)
					{
						ErrorMsg = Translations.FailedToConnectPleaseTryAgain;

						SetErrorMessage();
						return;
					}
				}

				// The client code, the quick code and the endpoint are saved only after every
				// check has passed.
				XamSettings.ClientCode.Set(ClientCodeChosen);
				XamSettings.QuickCode.Set(QuickCode);
				XamSettings.ClientEndpointURL.Set(AccessCodeResult.ClientEndpoint.ClientEndpointUrl);
				
				await Util.TestMinimumVersion(null);

				if (XamSettings.DemoMode)
				{
					XamSettings.ChipmunkSettings.Set(ChipmunkSettings.DemoSettings);
				}

				App.studentETAs?.Clear();
				App.lastDemoETAReset = DateTime.MinValue;

				XamSettings.UpdateAnalyticsSettings();
				Logger.Info("Client endpoint chosen");
				await UIUtil.LaunchPage(new LoginPage("", true), false);

			}
			catch (Exception ex)
			{
				await UIUtil.DebugPrompt(ex.Message);
				Util.LogError(ex);
			}
			finally { EndCommand(); }
		}

		private void SetErrorMessage()
		{
			ValidationMessage = ErrorMsg;
			ValidationMessageColor = Colors.Red;
			ShowValidationMessage = true;
		}

		/// <summary>
		/// Polls once a second, showing the no-internet message on each pass. When a connection
		/// appears it clears the message and starts the load again.
		/// </summary>
		async Task LoopUntilInternet()
		{
			while (!await Util.HasInternet())
			{
				ValidationMessage = Translations.CouldNotLoadQuickCodesPleaseCheckInternet;
				ValidationMessageColor = Colors.Red;
				ShowValidationMessage = true;
				await Task.Delay(TimeSpan.FromSeconds(1));
			}
			ValidationMessage = "";
			ShowValidationMessage = false;

			LoadClientCodes();
		}

		/// <summary>
		/// Async void, so the constructor does not wait for it. With no internet it hands off to
		/// LoopUntilInternet and returns. If the server call throws, the list stays unset and only
		/// the message is shown.
		/// </summary>
		async void LoadClientCodes()
        {
			if (!await Util.HasInternet())
			{
				ValidationMessage = Translations.CouldNotLoadQuickCodesPleaseCheckInternet;
				ValidationMessageColor = Colors.Red;
				ShowValidationMessage = true;
				_ = Task.Run(() => LoopUntilInternet());
				return;
			}

			var appInfo = Constants.Get;

            List<string> Codes = [];

			try
            {
				Codes = await App.API2Service.GetAllClientCodes(appInfo.ApplicationGuid);
				ClientCodes = new ObservableCollection<string>(Codes);
            }
			catch (Exception e)
            {
				Util.LogError("LoadClientCodes.GetAllClientCodes() (is user connected to internet?): ", e);
				ValidationMessage = Translations.CouldNotLoadQuickCodesPleaseCheckInternet;
				ValidationMessageColor = Colors.Red;
				ShowValidationMessage = true;
				
				return;
            }

			var code = (string)XamSettings.ClientCode;

			// Three cases for what was saved. A saved client code that is still in the server list
			// is selected again. With no client code but a saved quick code, that code is verified
			// again. Otherwise both fields are cleared. The first two set VerifyingSavedCode so
			// that restoring the code does not count as a change.
			if (code != "" && Codes.Contains(code))
            {
				VerifyingSavedCode = true;
				ClientCodeChosen = code;//not the quick code, but the selected client code
			}
			else if (code == "" && (string)XamSettings.QuickCode != "")
            {
				QuickCode = (string)XamSettings.QuickCode;
				VerifyingSavedCode = true;
				VerifyCommand();
			}
			else
            {
				ClientCodeChosen = "";
				QuickCode = "";
			}
        }

		/// <summary>
		/// Demo codes succeed without a network call. Other codes are verified with a 5000 ms
		/// limit, and a timeout is turned into TimeoutResult rather than an error. The district
		/// setting is cleared only when verification finishes within the limit.
		/// </summary>
		protected async void VerifyCommand()
		{
			StartCommand();

			try
			{
				bool success = false;
				string ConsortiumName = "";
				string msg = "";

				if (XamSettings.DemoQuickCodes.Contains(QuickCode.ToLower()))
				{
					XamSettings.SignedIn.Set(false); // new demo code could require new credential
					success = true;
					ConsortiumName = "BusPlanner Demo";
				}
				else
				{
					var verifier = new AccessCodeVerifier(QuickCode, Constants.Get, false, App.HttpClient);
					try
                    {
						await Ralriren.Apps.Shared.Utilities.Utilities.WaitOrTimeout(verifier.TryVerify(), 5000); // 5 seconds
						AccessCodeResult = verifier.Result;
						XamSettings.District.Set("");
					}
					catch (TimeoutException)
                    {
						AccessCodeResult = AccessCodeVerificationResult.TimeoutResult;
                    }

					success = AccessCodeResult.AccessCodeValidated;
					if (success)
					{
						ConsortiumName = AccessCodeResult.ClientEndpoint.ConsortiumFriendlyNameLocalized;
					}
					msg = AccessCodeResult.AccessCodeError;
				}

				if (success)
				{
					// A new code that differs from the saved one, entered after first startup,
					// signs the user out and hides the back button. The user then has to continue
					// forward and log in to the new client.
					if (!XamSettings.FirstTimeStartup
									&& !VerifyingSavedCode
									&& QuickCode != (string)XamSettings.QuickCode)
					{
						NavigationPage.SetHasBackButton(parentPage, false);
						XamSettings.SignedIn.Set(false);
					}

					ValidationMessage = Translations.QuickCodeVerified + " " + ConsortiumName + ".";
					ShowValidationMessage = true;
					// Verify is turned off after a success, so the same code is not sent twice;
					// any edit turns it on again through QuickCodeTextChangedCommand.
					VerifyEnabled = false;
					QuickCodeVerified = true;
					ValidationMessageColor = Colors.ForestGreen;
				}
				else
				{
					ValidationMessage = msg;
					ShowValidationMessage = true;
					QuickCodeVerified = false;
					ValidationMessageColor = Colors.Red;
				}
			}
			catch (Exception be)
			{
				Util.LogError(be);
				ValidationMessage = be.Message;
				ShowValidationMessage = true;
				QuickCodeVerified = false;
				ValidationMessageColor = Colors.Red;
			}
			finally
			{
				VerifyingSavedCode = false;
				EndCommand();
			}
		}

		/// <summary>
		/// Verifies the selected client code with the verifier's flag set to true, and with no
		/// timeout, unlike VerifyCommand. An empty selection only resets AccessCodeResult, so an
		/// earlier result cannot be carried into Next.
		/// </summary>
		protected async void ClientCodeChangedCommand()
		{
			StartCommand();

			try
			{
				if (ClientCodeChosen != "")
				{
					VerifyEnabled = false;
					// The typed quick code is cleared because a client code and a quick code are
					// never used together.
					QuickCode = "";

					var verifier = new AccessCodeVerifier(ClientCodeChosen, Constants.Get, true, App.HttpClient);
					await verifier.TryVerify();
					AccessCodeResult = verifier.Result;
				
					if (AccessCodeResult.AccessCodeValidated)
					{
						if (!XamSettings.FirstTimeStartup
									&& !VerifyingSavedCode
									&& ClientCodeChosen != (string)XamSettings.ClientCode)
						{
							NavigationPage.SetHasBackButton(parentPage, false);
							XamSettings.SignedIn.Set(false);
						}

						ValidationMessage = Translations.SelectionVerified + " " + AccessCodeResult.ClientEndpoint.ConsortiumFriendlyNameLocalized + ".";
						ShowValidationMessage = true;
						QuickCodeVerified = true;
						ValidationMessageColor = Colors.ForestGreen;
					}
					else
					{
						ValidationMessage = AccessCodeResult.AccessCodeError;
						ShowValidationMessage = true;
						QuickCodeVerified = false;
						ValidationMessageColor = Colors.Red;
					}
				}
				else
				{
					AccessCodeResult = new AccessCodeVerificationResult();
				}
			}
			catch (Exception e)
			{
				Util.LogError(e);
				ValidationMessage = e.Message;
				ShowValidationMessage = true;
				QuickCodeVerified = false;
				ValidationMessageColor = Colors.Red;
			}
			finally
			{
				VerifyingSavedCode = false;
				EndCommand();
			}
		}

		/// <summary>
		/// Any edit cancels the earlier verification and its result. Typing a non-empty code clears
		/// the list selection and enables Verify; an empty box keeps Verify disabled.
		/// </summary>
		protected void QuickCodeTextChangedCommand()
		{
			QuickCodeVerified = false;
			ShowValidationMessage = false;
			AccessCodeResult = new AccessCodeVerificationResult();

			if (QuickCode != "")
			{
				ClientCodeChosen = "";
				VerifyEnabled = true;
			}
			else
			{
				VerifyEnabled = false;
			}
		}

		protected async void SendFeedbackCommand()
		{
			await UIUtil.LaunchPage(new FeedbackPage(nameof(QuickCodePage)), false);
		}
		protected async void HelpCommand()
		{
			await Util.LaunchHelp(nameof(QuickCodePage));
		}
	}
}
