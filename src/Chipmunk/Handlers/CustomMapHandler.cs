/*
 * Draws a CustomMap's pins as Google Maps markers on Android. On connect, the handler creates a
 * MapView and a MapCallbackHandler. That helper creates the view from the shared Bundle, requests
 * the map asynchronously and reruns the Pins mapping once the map is ready. Each Pins mapping
 * removes every marker this handler added, bumps pinsUpdate and adds new markers. Plain pins get
 * their marker at once, and CustomPins get theirs when their image loads. A label that begins with
 * a known prefix picks a stop, school or bus icon, and a bus heading picks one of eight arrows
 * plus a small turn.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Chipmunk.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Platform;
using AColor = Android.Graphics.Color;
using View = Android.Views.View;

namespace Chipmunk.Handlers
{
    public class CustomMapHandler : MapHandler
    {
        /// <summary>
        /// Passes this class's mappers, so the Pins key is routed to MapPins.
        /// </summary>
        public CustomMapHandler() : base(PropertyMapper, CommandMapper)
        {
        }

        /// <summary>
        /// Starts from MapHandler.Mapper and replaces its Pins entry.
        /// </summary>
        public static PropertyMapper<CustomMap, CustomMapHandler> PropertyMapper = new PropertyMapper<CustomMap, CustomMapHandler>(MapHandler.Mapper)
        {
            [nameof(CustomMap.Pins)] = MapPins
        };

        /// <summary>
        /// Created on each connect; it receives the GoogleMap once the map is ready.
        /// </summary>
        private MapCallbackHandler mapCallbackHandler;

        /// <summary>
        /// Markers added by this handler. They are removed from the map and cleared on every pin
        /// update.
        /// </summary>
        public List<Marker> Markers { get; } = new List<Marker>();

        /// <summary>Counts the pin updates, so an image that loads after a newer update adds no marker.</summary>
        private int pinsUpdate;

        /// <summary>
        /// Shared by every instance; read on each connect and handed to MapView.OnCreate.
        /// </summary>
        internal static Bundle Bundle { get; set; }

        protected override MapView CreatePlatformView()
        {
            return new MapView(Context);
        }

        protected override void ConnectHandler(MapView platformView)
        {
            base.ConnectHandler(platformView);

            // Map setup starts right after the base connect. While Map or MauiContext is null,
            // AddPins adds nothing, and OnMapReady reruns the Pins mapping so the pins are drawn
            // once the map exists.
            mapCallbackHandler = new MapCallbackHandler(this, CustomMapHandler.Bundle, platformView);
            mapCallbackHandler.CallCreateMap();
        }


        /// <summary>
        /// Mapper entry for Pins. It does nothing when the handler is not a CustomMapHandler.
        /// </summary>
        private static void MapPins(IMapHandler handler, IMap map)
        {
            if (handler is CustomMapHandler customMapHandler)
            {
                // Remove old Markers.
                foreach (Marker marker in customMapHandler.Markers)
                {
                    marker.Remove();
                }
                customMapHandler.Markers.Clear();
                // The new number makes image callbacks still pending from the previous update drop
                // their markers.
                customMapHandler.pinsUpdate++;
                customMapHandler.AddPins(map.Pins);
            }
        }

        private void AddPins(IEnumerable<IMapPin> mapPins)
        {

            if (Map == null || MauiContext == null)
                return;

            // Captured for this call, so each callback compares against the update it belongs to.
            int update = pinsUpdate;
            foreach (var pin in mapPins)
            {
                if (pin.ToHandler(MauiContext) is IMapPinHandler pinHandler)
                {
                    // Starts from the pin handler's own marker options.
                    var markerOption = pinHandler.PlatformView;
                    if (pin is CustomPin customPin)
                    {
                        // The marker is added only in the image callback, so a CustomPin whose
                        // ImageSource is null never gets a marker, and markers from custom images
                        // can arrive after this loop ends; one that arrives after a newer pin
                        // update is dropped.
                        customPin.ImageSource?.LoadImage(MauiContext, result =>
                        {
                            if (update != pinsUpdate)
                                return;
                            // When the result is not a BitmapDrawable, the marker keeps the icon
                            // already in the options.
                            if (result?.Value is BitmapDrawable icon)
                            {
                                markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(icon.Bitmap));
                            }
                            AddMarker(Map, pin, Markers, markerOption);
                        });
                    }
                    else if (!string.IsNullOrEmpty(pin.Label))
                    {
                        // A labelled pin gets fresh options from CreateMarker, so settings in the
                        // pin handler's options are not used.
                        markerOption = CreateMarker(pin);
                        AddMarker(Map, pin, Markers, markerOption);
                    }
                    else
                    {
                        // An unlabelled pin uses the pin handler's options unchanged.
                        AddMarker(Map, pin, Markers, markerOption);
                    }
                }
            }
        }

        /// <summary>
        /// Builds options at the pin's location with its address as the snippet and the icon
        /// centred. The label prefix picks the icon; for buses, the heading after the last '#'
        /// picks the arrow and its turn.
        /// </summary>
        protected MarkerOptions CreateMarker(IMapPin pin)
        {
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(pin.Location.Latitude, pin.Location.Longitude));
            markerOptions.SetSnippet(pin.Address);

            if (pin.Label.StartsWith("Stop Position"))
            {
                markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerBusStop));
            }
            else if (pin.Label.StartsWith("Bus Position"))
            {
                // The heading is the text after the last '#', or the whole label if it has none. A
                // non-numeric or negative value gets the plain marker.
                if (int.TryParse(pin.Label[(pin.Label.LastIndexOf('#') + 1)..], out int rotation) && rotation >= 0)
                {
                    // Each arrow covers 45 degrees around its direction, and any heading of 338 or
                    // more, including one above 359, takes the up arrow. For example, 350 gets the
                    // up arrow turned by 350 − 360 = −10 degrees, and 100 gets the right arrow
                    // turned by 100 − 90 = 10.
                    if (rotation <= 22 || rotation >= 338) // Up
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_up));
                    }
                    else if (rotation >= 23 && rotation <= 67) // Up right
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_up_right));
                    }
                    else if (rotation >= 68 && rotation <= 112) // Right
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_right));
                    }
                    else if (rotation >= 113 && rotation <= 157) // Down right
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_down_right));
                    }
                    else if (rotation >= 158 && rotation <= 202) // Down
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_down));
                    }
                    else if (rotation >= 203 && rotation <= 247) // Down Left
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_down_left));
                    }
                    else if (rotation >= 248 && rotation <= 292) // Left
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_left));
                    }
                    else if (rotation >= 293 && rotation <= 337) // Up Left
                    {
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint_up_left));
                    }

                    // The icon chosen above already points to the nearest 45 degrees, so the
                    // marker is turned only by what the heading is off that direction.
                    markerOptions.SetRotation(rotation - 45 * (int)Math.Round(rotation / 45.0));
                }
                else
                {
                    // Marker without rotation
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerPoint));
                }
            }
            else if (pin.Label.StartsWith("School Position"))
            {
                // Labels that match no prefix keep the default marker icon.
                markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerSchool));
            }

            // Puts the icon's centre on the pin's location, so a turned arrow turns about its
            // middle.
            markerOptions.Anchor(0.5f, 0.5f);

            return markerOptions;
        }

        /// <summary>
        /// Records the new marker's id on the pin and keeps the marker, so the next pin update can
        /// remove it.
        /// </summary>
        private static void AddMarker(GoogleMap map, IMapPin pin, List<Marker> markers, MarkerOptions markerOption)
        {
            var marker = map.AddMarker(markerOption);
            pin.MarkerId = marker.Id;
            markers.Add(marker);
        }
    }

    /// <summary>
    /// Receives the GoogleMap from GetMapAsync for a CustomMapHandler.
    /// </summary>
    internal class MapCallbackHandler : Java.Lang.Object, IOnMapReadyCallback
    {
        private readonly IMapHandler mapHandler;
        private Bundle bundle;
        private MapView mapView;

        public event EventHandler MapIsReady;

        public GoogleMap map { get; set; }

        public MapCallbackHandler(IMapHandler mapHandler, Bundle bundle, MapView platformView)
        {
            this.mapHandler = mapHandler;
            this.bundle = bundle;
            mapView = platformView;
        }

        /// <summary>
        /// Forwards create and resume to the MapView before requesting the map, which arrives later
        /// in OnMapReady.
        /// </summary>
        public void CallCreateMap()
        {
            // Create Map
            mapView.OnCreate(bundle);
            mapView.OnResume();
            mapView.GetMapAsync(this);
        }

        /// <summary>
        /// Turns off the zoom buttons, the my-location button and rotate gestures. It then reruns
        /// the Pins mapping so pins set before the map existed are drawn.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            map = googleMap;
            map.UiSettings.ZoomControlsEnabled = false;
            map.UiSettings.MyLocationButtonEnabled = false;
            map.UiSettings.RotateGesturesEnabled = false;

            mapHandler.UpdateValue(nameof(CustomMap.Pins));
        }
    }
}
