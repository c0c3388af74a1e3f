/*
 * Asks the server to email a verification code to the address the user enters, then opens the
 * password reset page for that address. The send button is enabled only while the text passes
 * EmailUtil's email check. Known server failures are recognised by substrings of the exception
 * message and mapped to localized alerts.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Logging;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.Views;
using Ralriren.Apps.Shared.Utilities;
using Ralriren.Apps.Shared.ViewModels;
using Ralriren.Apps.Shared.Localization;

namespace Chipmunk.ViewModels
{
    class SendVerificationCodePageViewModel : PageViewModel
	{
		public INavigation Navigation { get; set; }
		public ICommand SendVerificationCode => new Command(SendVerificationCodeCommand);
		public ICommand Cancel => new Command(CancelCommand);
		public ICommand EmailTextChanged => new Command(EmailTextChangedCommand);
		public ICommand SendFeedback => new Command(SendFeedbackCommand);
		public ICommand Help => new Command(HelpCommand);

		public string email
        {
			get => Get<string>();
			set => Set(value);
        }
		public bool SendVerificationEnabled
        {
			get => Get<bool>();
			set => Set(value);
        }

		public SendVerificationCodePageViewModel()
        {
        }

		protected void EmailTextChangedCommand()
		{
			// Runs on every text change, so the button follows the current text; an invalid
			// address keeps it disabled.
			SendVerificationEnabled = EmailUtil.IsValidEmail(email);
		}

        protected async void SendVerificationCodeCommand()
		{
			StartCommand();

			try
			{
				// This check sits inside the try, unlike the one in QuickCodePageViewModel, so the
				// early return still passes through finally and EndCommand.
				if (!await Util.HasInternet())
				{
					Logger.Log("SendVerificationCode", "NoInternet");
					await Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.PleaseCheckInternet, Translations.Ok);
					return;
				}

				await App.Authentication.SendVerificationCode(email, Translator.GetDefaultLanguageId());

				Logger.Log("PasswordResetAttempt", "Success");
				await UIUtil.LaunchPage(new PasswordResetPage(email), false);
			}
			catch (System.Exception e)
			{
				// Errors are matched on the exact server message text, so a change to that wording
				// sends the case to the generic unknown-error alert.
				if (e.Message.Contains("No subscribers found with the email"))
				{
					Logger.Log("SendVerificationCode", "Email Not Found");
					await Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.NoAccountMatchingEmail, Translations.Ok);
					return;
				}
				if (e.Message.Contains("The data protection operation was unsuccessful. This may have been caused by not having the user profile loaded"))
				{
					Logger.Log("SendVerificationCode", "BPInfo AppPool Error");
					await Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.UnknownErrorOccurredMsg, Translations.Ok);
					return;
				}
				else
				{
					Logger.Log("SendVerificationCode", "Unknown Error");
					Logger.Error("SendVerificationCode_UnknownError", e);
					await Application.Current.MainPage.DisplayAlert(Translations.SetPassword, Translations.UnknownErrorOccurredMsg, Translations.Ok);
				}
			}
			finally
			{
				EndCommand();
			}
		}

		protected void CancelCommand()
		{
			// The pop is started but not awaited.
			Navigation.PopAsync();
		}

		protected async void SendFeedbackCommand()
		{
			await UIUtil.LaunchPage(new FeedbackPage(nameof(SendVerificationCodePage)), false);
		}
		protected async void HelpCommand()
		{
			await Util.LaunchHelp(nameof(SendVerificationCodePage));
		}
	}
}
