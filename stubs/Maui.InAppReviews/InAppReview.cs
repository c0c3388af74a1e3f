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

        /// <summary>Device stand-in hook: the phone asks its user how the review sheet went. Unset, the sheet shows (Launched).</summary>
        public static Func<Task<ReviewStatus>> Sheet { get; set; }

        public async Task<ReviewStatus> RequestAsync()
        {
            var answer = Sheet == null ? ReviewStatus.Launched : await Sheet();
            Console.WriteLine($"[store] in-app review sheet requested: {answer}");
            return answer;
        }
    }
}
