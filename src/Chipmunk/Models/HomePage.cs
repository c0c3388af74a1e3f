using Ralriren.Apps.Shared.Localization;

namespace Chipmunk.Models;

/// <summary>
/// The tab the main page opens on.
/// </summary>
public enum HomePage
{
    EtaPage,
    MapPage,
    ManageStudentsPage,
    AlertsPage
}

/// <summary>
/// Converts between HomePage and the tab titles, which are also the choices of the settings picker.
/// </summary>
public static class HomePageType
{
    public static string HomePageToString(HomePage page)
    {
        switch (page)
        {
            case HomePage.MapPage:
                return Translations.Map;
            case HomePage.ManageStudentsPage:
                return Translations.MyStudents;
            case HomePage.AlertsPage:
                return Translations.Alerts;
            default:
                return Translations.ETA;
        }
    }

    public static HomePage StringToHomePage(string title)
    {
        if (title == Translations.Map)
            return HomePage.MapPage;
        if (title == Translations.MyStudents)
            return HomePage.ManageStudentsPage;
        if (title == Translations.Alerts)
            return HomePage.AlertsPage;
        return HomePage.EtaPage;
    }
}
