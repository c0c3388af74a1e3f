// Stand-in for Plugin.Maui.AppRating: this phone has no store app, so the store page it would open is printed.
namespace Plugin.Maui.AppRating
{
    public interface IAppRating
    {
        Task PerformRatingOnStoreAsync(string packageName = "", string applicationId = "", string productId = "");
    }

    public class AppRating : IAppRating
    {
        public static IAppRating Default { get; } = new AppRating();

        public Task PerformRatingOnStoreAsync(string packageName = "", string applicationId = "", string productId = "")
        {
            Console.WriteLine($"[store] rating page: market://details?id={packageName} (iOS app id {applicationId})");
            return Task.CompletedTask;
        }
    }
}
