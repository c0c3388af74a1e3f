/*
 * Builds the side menu and sends the user to the page they pick. The constructor fills the entry
 * list, binds it to the list view and exposes that list view and the close button as public
 * members. The bottom logo is shown or hidden by screen height, rechecked whenever the display
 * changes. Picking an entry maps its target type to a page type, creates and launches that page,
 * then clears the selection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Chipmunk.Models;
using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Utilities;

namespace Chipmunk.Views
{
    public partial class MenuPage : ContentPage
    {
        public ListView ListView;

        public List<MenuPageItem> menuList { get; set; }
        public ImageButton closeButton { get; set; }


        public MenuPage()
        {
            Logger.EnterPageLog("");
            InitializeComponent();
            // Subscribing before the first check means later rotations or resizes re-run the same
            // logo rule.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
            LogoSpaceCheck();

            menuList = new List<MenuPageItem>();

            menuList.Add(new MenuPageItem(Translations.Settings, MenuItemType.Settings));
            menuList.Add(new MenuPageItem(Translations.Help, MenuItemType.Help));

            // When allowed, this entry goes between Help and Send Feedback.
            if (XamSettings.AllowMessageTransportation == true)
            {
                menuList.Add(new MenuPageItem(Translations.MessageTransportation, MenuItemType.MessageTransportation));
            }

            menuList.Add(new MenuPageItem(Translations.SendFeedback, MenuItemType.Feedback));
            menuList.Add(new MenuPageItem(Translations.Logout, MenuItemType.SignOut));

            MenuItemsListView.ItemsSource = menuList;
            ListView = MenuItemsListView;
            closeButton = CloseButton;

        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            LogoSpaceCheck();
        }

        private void LogoSpaceCheck()
        {
            // Pixel height divided by density gives device-independent units. For example, 2400 px
            // at density 3.0 is 800, which passes either threshold.
            var height = DeviceDisplay.Current.MainDisplayInfo.Height / DeviceDisplay.Current.MainDisplayInfo.Density;
            // The logo needs 500 units when the message transportation entry is listed, otherwise
            // 450.
            var size = XamSettings.AllowMessageTransportation == true ? 500 : 450;
            BottomLogo.IsVisible = height >= size;
        }


        //Menu Selection Event
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuPageItem;

            if (item == null)
                return;

            // Any target type not matched below opens MainPage.
            var page = typeof(MainPage);
            if (item.TargetType == 0)
            {
                page = typeof(SettingsPage);
            }
            else if (item.TargetType == 2)
            {
                page = typeof(MessageTransportationPage);
            }
            else if (item.TargetType == 3)
            {
                if (XamSettings.DemoMode == true)
                {
                    page = typeof(WelcomePage);
                }
                else
                {

                    page = typeof(QuickCodePage);
                }
            }


            try
            {
                await UIUtil.LaunchPage((Page)Activator.CreateInstance(page), false);
            }
            catch (Exception)
            {
            }

            // Clearing the selection lets the same entry be picked again. It re-raises this
            // handler with a null item, which the early return skips.
            MenuItemsListView.SelectedItem = null;
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
        }
    }
}
