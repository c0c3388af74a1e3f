using CommunityToolkit.Mvvm.Input;
using Ralriren.Apps.Shared.Services.BPInfo;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Mobile.Chiptool.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Application = Microsoft.Maui.Controls.Application;

namespace Chipmunk.Views
{
    public partial class StudentInfoPage : TabbedPage
    {
        private DataTemplate CreateStudentScanTemplate()
        {
            // The factory runs for each entry it realises, so every scan gets its own view tree
            // and no view is shared between rows.
            return new DataTemplate(() =>
            {
                // Zero spacing means the only vertical gaps between rows come from the margins.
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d
                };

                var timeRow = new StackLayout { Orientation = StackOrientation.Horizontal };

                var timeImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15d, 2d, 10d, 2d)
                };
                // The source is looked up once, when each entry is built. Later changes to the
                // "time" resource do not reach entries that already exist.
                timeImage.SetValue(Image.SourceProperty, FindResource("time"));
                timeRow.Children.Add(timeImage);

                var timeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The path resolves against each entry's binding context, and nameof keeps it in
                // step if StudentScan.TimeText is renamed.
                timeLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentScan.TimeText)));
                timeRow.Children.Add(timeLabel);

                container.Children.Add(timeRow);

                var addressRow = new StackLayout { Orientation = StackOrientation.Horizontal };

                var addressImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15d, 2d, 10d, 2d)
                };
                addressImage.SetValue(Image.SourceProperty, FindResource("address"));
                addressRow.Children.Add(addressImage);

                var addressLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Colors.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                addressLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentScan.Address)));
                addressRow.Children.Add(addressLabel);

                container.Children.Add(addressRow);

                var separator = new BoxView
                {
                    BackgroundColor = Color.FromRgb(200, 200, 200),
                    HeightRequest = 1d,
                    Margin = new Thickness(20d, 5d)
                };
                container.Children.Add(separator);

                return container;
            });
        }

        /// <summary>
        /// Page resources are searched first, then application resources, so a key defined in both
        /// resolves to the page's value. If neither has the key, this returns null and the image
        /// shows nothing.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
