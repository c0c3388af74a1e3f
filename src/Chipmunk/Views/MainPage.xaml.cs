/*
 * Root tabbed page that drops the ETA tab when ETAs are hidden, opens on the saved startup tab,
 * and ties the ETA refresh loop to visibility: it refreshes on appearing, stops the loop on
 * disappearing, and restarts it on a ResumeETALoop message.
 */
using Chipmunk.ETA;
using Chipmunk.Models;
using static Chipmunk.Models.XamSettings;
using CommunityToolkit.Mvvm.Messaging;
using Ralriren.Apps.Shared.Logging;
using Sentry;
namespace Chipmunk.Views
{
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Runs before SelectHomePage so the startup choice never points at a removed tab.
            SetupTabs();
            SelectHomePage();

            WeakReferenceMessenger.Default.Register<ResumeETALoop>(this, (m, e) =>
            {
                ETARefresher.StartLoop();
            });
        }

        protected void SetupTabs()
        {
            if (ChipmunkSettings.Value.HideETAs)
            {
                if (StartupHomePage == HomePage.EtaPage) StartupHomePage.Set(HomePage.MapPage);
                Children.Remove(ETATab);
            }
        }

        protected void SelectHomePage()
        {
            try
            {
                var homePage = HomePageType.HomePageToString(StartupHomePage);

                // First throws when no tab title matches, which falls through to the first tab.
                CurrentPage = Children.First(x => x.Title == homePage);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                CurrentPage = Children.First();
            }
        }

        protected override async void OnAppearing()
        {
            // base.OnAppearing waits until this refresh finishes.
            await ETARefresher.Refresh();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ETARefresher.KillLoop();
            base.OnDisappearing();
        }
    }
}
