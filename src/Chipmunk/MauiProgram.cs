using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
#if ANDROID || IOS
using Chipmunk.Controls;
using Chipmunk.Handlers;
using Ralriren.Apps.Shared.Controls;
#endif

namespace Chipmunk
{
    /// <summary>
    /// Builds the app for the phone's platform: the App, the maps, the toolkit and the app's own handlers.
    /// </summary>
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiMaps()
                .UseMauiCommunityToolkit();
#if ANDROID || IOS
            builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler<CustomMap, CustomMapHandler>();
                handlers.AddHandler<HyperlinkLabel, HyperlinkLabelHandler>();
            });
#endif
            return builder.Build();
        }
    }
}
