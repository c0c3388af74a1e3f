/*
 * Shows MaxRating star buttons in a centred row and keeps their text in step with Rating.
 * BuildStars runs once in the constructor and again whenever MaxRating changes; it throws away all
 * buttons and creates new ones, each remembering its own 1-based value. A tap writes that value to
 * Rating unless IsReadOnly is set. Every change to Rating redraws the stars through ShowRating and
 * raises RatingChanged.
 */
namespace Chipmunk.Controls
{
    /// <summary>
    /// A row of star buttons. Tapping the n-th star sets the rating to n unless the view is read only.
    /// </summary>
    public class RatingView : ContentView
    {
        /// <summary>
        /// Two-way, so a tap reaches the bound view model. The callback runs only when the value
        /// actually changes, so tapping the star that is already selected raises no RatingChanged.
        /// </summary>
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(nameof(Rating), typeof(int), typeof(RatingView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RatingView)b).OnRatingChanged());
        /// <summary>
        /// Rating is neither clamped nor reset here. With Rating 4 and MaxRating changed to 3, the
        /// three new stars all show filled.
        /// </summary>
        public static readonly BindableProperty MaxRatingProperty = BindableProperty.Create(nameof(MaxRating), typeof(int), typeof(RatingView), 5,
            propertyChanged: (b, o, n) => ((RatingView)b).BuildStars());
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(RatingView), false);

        public int Rating { get => (int)GetValue(RatingProperty); set => SetValue(RatingProperty, value); }
        public int MaxRating { get => (int)GetValue(MaxRatingProperty); set => SetValue(MaxRatingProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        /// <summary>Raised with the new rating whenever it changes.</summary>
        public event EventHandler<int> RatingChanged;

        readonly HorizontalStackLayout stars = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center, Spacing = 4 };

        public RatingView()
        {
            Content = stars;
            BuildStars();
        }

        void BuildStars()
        {
            stars.Children.Clear();
            // Zero or a negative MaxRating leaves the row empty.
            for (int i = 1; i <= MaxRating; i++)
            {
                // The copy is required. A for-loop variable is shared across iterations, so
                // without it every button would set Rating to MaxRating + 1.
                int value = i;
                var star = new Button { BackgroundColor = Colors.Transparent, TextColor = Color.FromRgb(255, 193, 7), FontSize = 28, Padding = 0 };
                star.Clicked += (s, e) =>
                {
                    if (!IsReadOnly)
                    {
                        Rating = value;
                    }
                };
                stars.Children.Add(star);
            }
            ShowRating();
        }

        void OnRatingChanged()
        {
            ShowRating();
            RatingChanged?.Invoke(this, Rating);
        }

        void ShowRating()
        {
            // The star at 0-based index i is filled when i < Rating. With Rating 3 of 5 the row
            // shows ★★★☆☆. A rating above the star count fills every star, and zero or a negative
            // rating fills none.
            for (int i = 0; i < stars.Children.Count; i++)
            {
                ((Button)stars.Children[i]).Text = i < Rating ? "★" : "☆";
            }
        }
    }
}
