/*
 * Builds, in code, the item views for the student page's lists: bus stops, addresses and scans.
 * Each builder creates a new element tree whose string bindings resolve against the list item it
 * is given. The seat bindings instead reach back to the page's own view model through the page
 * itself. Icons come from two lookups: FindStaticResource throws when a key is missing and unwraps
 * platform-specific images, while FindResource returns null so an item still renders without its
 * icon. The builders are handed to DataTemplate, so each runs once per item shown.
 */
#pragma warning disable 1591

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Ralriren.Apps.Shared.Services.BPInfo.Models;

namespace Chipmunk.Views
{
	[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views\\StudentInfoPage.xaml")]
	public partial class StudentInfoPage : global::Microsoft.Maui.Controls.TabbedPage
	{
		/// <summary>
		/// Builds one stop row as a two-column grid: a 40-unit icon column and a star column. Row 0
		/// holds the transport icon and a strip with the stop time and stop text. Row 1 holds the
		/// pickup details and is shown only when the item's IsPickupStop is true; its Auto height
		/// lets it shrink when they are hidden. It can serve as the Func&lt;object&gt; for
		/// CreateStopList because a method returning View converts to that delegate type.
		/// </summary>
		private View CreateStudentStopView()
		{
			// The 5-unit column and row spacing keeps the 40-unit icon column apart from the text
			// and separates the stop strip from the details row.
			var root = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Auto)
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(40d)),
					new ColumnDefinition(GridLength.Star)
				},
				ColumnSpacing = 5d,
				RowSpacing = 5d
			};

			// The icon comes from the item's TransportationIcon, so an item without one leaves
			// column 0 of row 0 empty.
			var transportationIcon = new Image
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(transportationIcon, 0);
			Grid.SetColumn(transportationIcon, 0);
			transportationIcon.SetBinding(Image.SourceProperty, "TransportationIcon");
			root.Children.Add(transportationIcon);

			// FindStaticResource throws KeyNotFoundException if "link" is missing, and that
			// exception stops the stop row from being built.
			var linkImage = new Image
			{
				Source = (ImageSource)FindStaticResource("link"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0d, 0d, 5d, 0d)
			};
			Grid.SetRow(linkImage, 1);
			Grid.SetColumn(linkImage, 0);
			Grid.SetRowSpan(linkImage, 2);
			// Bound to the same IsPickupStop flag as detailsGrid, so the link marker and the
			// pickup details appear and hide together.
			linkImage.SetBinding(VisualElement.IsVisibleProperty, "IsPickupStop");
			root.Children.Add(linkImage);

			// Uses the same 40/100/40/star column widths as detailsGrid, so time, stop text, seat
			// and route line up across both rows.
			var stopGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(40d)),
					new ColumnDefinition(new GridLength(100d)),
					new ColumnDefinition(new GridLength(40d)),
					new ColumnDefinition(GridLength.Star)
				}
			};
			Grid.SetRow(stopGrid, 0);
			Grid.SetColumn(stopGrid, 1);

			var timeImage = new Image
			{
				Source = (ImageSource)FindStaticResource("time"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(timeImage, 0);
			stopGrid.Children.Add(timeImage);

			var stopTimeLabel = new Label
			{
				TextColor = Colors.Black,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(stopTimeLabel, 1);
			stopTimeLabel.SetBinding(Label.TextProperty, "StopTime");
			stopGrid.Children.Add(stopTimeLabel);

			var locationImage = new Image
			{
				Source = (ImageSource)FindStaticResource("location"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(locationImage, 2);
			stopGrid.Children.Add(locationImage);

			var stopTextLabel = new Label
			{
				TextColor = Colors.Black,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(stopTextLabel, 3);
			stopTextLabel.SetBinding(Label.TextProperty, "StopText");
			stopGrid.Children.Add(stopTextLabel);

			root.Children.Add(stopGrid);

			// Row 0 carries either the seat-and-route set or the route-only set, depending on the
			// page flags; row 1 carries the operator line.
			var detailsGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Star)
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(40d)),
					new ColumnDefinition(new GridLength(100d)),
					new ColumnDefinition(new GridLength(40d)),
					new ColumnDefinition(GridLength.Star)
				},
				RowSpacing = 5d,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(detailsGrid, 1);
			Grid.SetColumn(detailsGrid, 1);
			detailsGrid.SetBinding(VisualElement.IsVisibleProperty, "IsPickupStop");

			var seatImage = new Image
			{
				Source = (ImageSource)FindStaticResource("seat"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(seatImage, 0);
			Grid.SetColumn(seatImage, 0);
			// The binding source is the page, not the stop item, so the path goes through the
			// page's BindingContext to read SeatVisible on the page view model; that one flag
			// governs every stop row.
			seatImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatVisible", source: this));
			detailsGrid.Children.Add(seatImage);

			var seatLabel = new Label
			{
				TextColor = Colors.Black,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetRow(seatLabel, 0);
			Grid.SetColumn(seatLabel, 1);
			seatLabel.SetBinding(Label.TextProperty, "Seat");
			seatLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatVisible", source: this));
			detailsGrid.Children.Add(seatLabel);

			// When a seat is shown, the route icon and text sit in columns 2 and 3 beside it; the
			// route-only copies further down use columns 0 and 1 instead.
			var routeImageWithSeat = new Image
			{
				Source = (ImageSource)FindStaticResource("tab_transportation"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(routeImageWithSeat, 0);
			Grid.SetColumn(routeImageWithSeat, 2);
			routeImageWithSeat.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatVisible", source: this));
			detailsGrid.Children.Add(routeImageWithSeat);

			var routeLabelWithSeat = new Label
			{
				TextColor = Colors.Black,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetRow(routeLabelWithSeat, 0);
			Grid.SetColumn(routeLabelWithSeat, 3);
			routeLabelWithSeat.SetBinding(Label.TextProperty, "RouteRunText");
			routeLabelWithSeat.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatVisible", source: this));
			detailsGrid.Children.Add(routeLabelWithSeat);

			// Shares a cell with seatImage and is bound to SeatNotVisible. For example,
			// SeatVisible true and SeatNotVisible false give the seat in columns 0–1 and the route
			// in 2–3, while the reverse gives the route in 0–1 and no seat. Because the two sets
			// share cells, only one of them should be visible at a time.
			var routeImageWithoutSeat = new Image
			{
				Source = (ImageSource)FindStaticResource("tab_transportation"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(routeImageWithoutSeat, 0);
			Grid.SetColumn(routeImageWithoutSeat, 0);
			routeImageWithoutSeat.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatNotVisible", source: this));
			detailsGrid.Children.Add(routeImageWithoutSeat);

			var routeLabelWithoutSeat = new Label
			{
				TextColor = Colors.Black,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetRow(routeLabelWithoutSeat, 0);
			Grid.SetColumn(routeLabelWithoutSeat, 1);
			routeLabelWithoutSeat.SetBinding(Label.TextProperty, "RouteRunText");
			routeLabelWithoutSeat.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SeatNotVisible", source: this));
			detailsGrid.Children.Add(routeLabelWithoutSeat);

			var operatorImage = new Image
			{
				Source = (ImageSource)FindStaticResource("operator"),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(operatorImage, 1);
			Grid.SetColumn(operatorImage, 0);
			// The item's own OperatorVisible flag hides the operator icon and text together.
			operatorImage.SetBinding(VisualElement.IsVisibleProperty, "OperatorVisible");
			detailsGrid.Children.Add(operatorImage);

			var operatorLabel = new Label
			{
				TextColor = Colors.Black,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetRow(operatorLabel, 1);
			Grid.SetColumn(operatorLabel, 1);
			// Spans columns 1 to 3, so the operator text can use the full width to the right of
			// the icon.
			Grid.SetColumnSpan(operatorLabel, 3);
			operatorLabel.SetBinding(Label.TextProperty, "OperatorText");
			operatorLabel.SetBinding(VisualElement.IsVisibleProperty, "OperatorVisible");
			detailsGrid.Children.Add(operatorLabel);

			root.Children.Add(detailsGrid);

			return root;
		}

        // Row of the student's address list: icon, title and wrapped address text
        private object CreateStudentAddressItem()
        {
            // The Auto column sizes to the address icon, and the star column takes the remaining
            // width so the value label can wrap.
            var grid = new Grid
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

            var addressImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10d, 2d, 5d, 0d),
            };
            Grid.SetRow(addressImage, 0);
            Grid.SetColumn(addressImage, 0);
            // FindResource returns null on a missing key, so the row is still built, just without
            // an icon.
            addressImage.SetValue(Image.SourceProperty, FindResource("address"));
            grid.Children.Add(addressImage);

            var addressTitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(addressTitleLabel, 0);
            Grid.SetColumn(addressTitleLabel, 1);
            // nameof ties the path to StudentAddress.AddressTitle, so renaming the property also
            // changes the binding path at compile time.
            addressTitleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentAddress.AddressTitle)));
            grid.Children.Add(addressTitleLabel);

            var addressValueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
            };
            Grid.SetRow(addressValueLabel, 1);
            Grid.SetColumn(addressValueLabel, 1);
            addressValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentAddress.AddressValue), BindingMode.OneWay));
            grid.Children.Add(addressValueLabel);

            return grid;
        }

        /// <summary>
        /// Looks the key up in the page resources, then in the application resources, and returns
        /// null when neither has it. Unlike FindStaticResource, it never throws and does not
        /// convert OnPlatform values.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }

        /// <summary>
        /// Returns a DataTemplate whose factory builds a new stack for each scan item: a time row,
        /// an address row and a thin separator. The resource lookups run inside the factory, so
        /// they are repeated for every item.
        /// </summary>
        private DataTemplate CreateStudentScanTemplate()
        {
            return new DataTemplate(() =>
            {
                // Zero spacing makes the time and address rows touch; the separator's vertical
                // margin supplies the gap between items.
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
                // Binds to StudentScan.TimeText through nameof, so the path follows any rename of
                // that property.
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

                // A 1-unit gray line. Thickness(20, 5) sets 20 on the left and right and 5 on the
                // top and bottom, so the line is inset from the edges and spaced from the next
                // item.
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
		/// Resolves a resource that must exist. It checks the page Resources first, then
		/// Application.Current.Resources, and throws KeyNotFoundException with the key as its
		/// message when both miss. Only the application branch converts OnPlatform values; a value
		/// found on the page is returned as stored.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;

			var application = global::Microsoft.Maui.Controls.Application.Current;
			// Application.Current can be null, for example before the app is set up; then the
			// lookup goes straight to the throw.
			// The app's icons are OnPlatform resources; the callers cast the result to ImageSource.
			if (application != null && application.Resources.TryGetValue(key, out value))
				return value is OnPlatform<ImageSource> onPlatform ? (ImageSource)onPlatform : value;

			throw new global::System.Collections.Generic.KeyNotFoundException(key);
		}
	}
}
