/*
 * Holds the id, title, message and type of a service alert, copied once in the constructor. Icon
 * chooses an application resource by type. ShowAlert opens an info prompt for the alert it is
 * given as its command parameter.
 */
using System.Windows.Input;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;

namespace Chipmunk.Models;

/// <summary>
/// Row model for one alert from the service, shown in the alerts list with an icon for its type.
/// </summary>
public class Alert
{
    public Guid Id { get; set; }

    public string Title { get; set; }

    public string Message { get; set; }

    public AlertType Type { get; set; }

    public Color TitleColor => Colors.Black;

    public Color MessageColor => Colors.Black;

    /// <summary>
    /// School and Bus types have their own resource keys; any other type uses general_alert. The
    /// key must exist in the application resources, and its value must be an
    /// OnPlatform&lt;ImageSource&gt;.
    /// </summary>
    public ImageSource Icon => (OnPlatform<ImageSource>)Application.Current.Resources[Type switch
    {
        AlertType.School => "school_alert",
        AlertType.Bus => "bus_alert",
        _ => "general_alert"
    }];

    /// <summary>
    /// The command acts on its parameter, not on this instance, so the binding must pass the alert.
    /// </summary>
    public ICommand ShowAlert => new Command<Alert>(ShowAlertCommand);

    private async void ShowAlertCommand(Alert alert)
    {
        await UIUtil.InfoPrompt(alert.Title, alert.Message, Translations.Ok);
    }

    public Alert(Ralriren.Apps.Shared.Services.BPInfo.Models.Alert alert)
    {
        Id = alert.Id;
        Title = alert.Title;
        Message = alert.Message;
        Type = alert.Type;
    }
}
