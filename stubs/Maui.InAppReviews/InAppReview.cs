// Stand-in for Maui.InAppReviews: the in-app review sheet is printed, and the device answers how it went.
namespace Maui.InAppReviews
{
    public enum ReviewStatus { Launched, Skipped, Error }

    public interface IInAppReview
    {
        Task<ReviewStatus> RequestAsync();
    }

    public class InAppReview : IInAppReview
    {
        public static IInAppReview Current { get; } = new InAppReview();

        /// <summary>Device stand-in hook: what the store's review sheet answers (a phone shows it: Launched).</summary>
        public static ReviewStatus Answer { get; set; } = ReviewStatus.Launched;

        public Task<ReviewStatus> RequestAsync()
        {
            Console.WriteLine($"[store] in-app review sheet requested: {Answer}");
            return Task.FromResult(Answer);
        }
    }
}
