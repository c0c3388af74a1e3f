// Stand-in for CommunityToolkit.Maui's builder extension: its behaviors need no platform services here, so there is nothing to register.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
