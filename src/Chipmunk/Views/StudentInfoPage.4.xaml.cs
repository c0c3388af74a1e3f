using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Data.Tables;
using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Chipmunk.Views
{
    public partial class StudentInfoPage : TabbedPage
    {
        // Row of the student's address list: icon, title and wrapped address text
        private object LoadDataTemplate()
        {
            // Both star rows split the height evenly; the auto column fits the icon and the star
            // column takes the remaining width.
            var grid0 = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                },
                ColumnSpacing = 10d,
            };

            // image0
            var image0 = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10d, 2d, 5d, 0d),
            };
            Grid.SetRow(image0, 0);
            Grid.SetColumn(image0, 0);
            // If neither dictionary holds "address", the source is set to null and the row shows
            // no icon.
            image0.SetValue(Image.SourceProperty, FindResource("address"));
            grid0.Children.Add(image0);

            // label0
            var label0 = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(label0, 0);
            Grid.SetColumn(label0, 1);
            // The path comes from nameof, so renaming the property keeps this binding in step.
            label0.SetBinding(Label.TextProperty, new Binding(nameof(StudentAddress.AddressTitle)));
            grid0.Children.Add(label0);

            // label1
            var label1 = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
            };
            Grid.SetRow(label1, 1);
            Grid.SetColumn(label1, 1);
            label1.SetBinding(Label.TextProperty, new Binding(nameof(StudentAddress.AddressValue), BindingMode.OneWay));
            grid0.Children.Add(label1);

            return grid0;
        }

        /// <summary>
        /// Looks in the page's resources before the application's, so a page-level key hides an
        /// app-wide one; returns null when neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
