/*
 * Flyout menu shell whose constructor wires the flyout's list selection and close button. A
 * selected menu item is dispatched by its TargetType to a page launch, help or sign-out.
 * Afterwards the flyout is closed and the list selection is cleared.
 */
using Chipmunk.Controls;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Microsoft.Maui.Controls;
using Ralriren.Apps.Shared.Utilities;
using Microsoft.Maui.Graphics;
namespace Chipmunk.Views {
	public partial class MasterMenuPage : FlyoutPage
	{
		public MasterMenuPage()
		{
			Ralriren.Apps.Shared.Logging.Logger.EnterPageLog();

			InitializeComponent();
			// Swipes cannot open the flyout, so it opens only when IsPresented is set.
			this.IsGestureEnabled = false;
			flyoutPage.ListView.ItemSelected += ListView_ItemSelected;
			flyoutPage.closeButton.Clicked += Close_Clicked;
		}

		async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as MenuPageItem;
			// Clearing SelectedItem at the end raises this handler again with null, which returns
			// here without effect.
			if (item == null)
				return;

			// Errors from any menu action are logged and not rethrown, so the flyout still closes
			// and the selection still resets.
			try
			{
				if (item.TargetType == MenuItemType.Settings)
				{
					await UIUtil.LaunchPage(new SettingsPage(), false);
				}
				else if (item.TargetType == MenuItemType.MessageTransportation)
				{
					await UIUtil.LaunchPage(new MessageTransportationPage(), false);
				}
				else if (item.TargetType == MenuItemType.SignOut)
				{
					// gets signed out
					XamSettings.SignedIn.Set(false);
					// Demo mode returns to WelcomePage. Otherwise QuickCodePage is launched inside
					// a new NavigationPage, with true as the second argument instead of false.
					if ((bool)XamSettings.DemoMode)
						await UIUtil.LaunchPage(new WelcomePage(), false);
					else
						await UIUtil.LaunchPage(new NavigationPage(new QuickCodePage()), true);
				}
				else if (item.TargetType == MenuItemType.Help)
				{
					await Util.LaunchHelp("HamburgerMenu");
				}
				else if (item.TargetType == MenuItemType.Feedback)
				{
					await UIUtil.LaunchPage(new FeedbackPage("HamburgerMenu"), false);
				}
			}
			catch (Exception ex)
			{

				Util.LogError(ex);
			}

			this.IsPresented = false;

			// Resetting the selection lets the same item be chosen again, because ItemSelected
			// fires only when the selection changes.
			flyoutPage.ListView.SelectedItem = null;
		}
		private async void Close_Clicked(object sender, EventArgs e)
		{
			this.IsPresented = false;
		}
	}
}
