// Stand-in for Microsoft.Maui.Controls.Maps / Microsoft.Maui.Maps (Map, Pin, PinType, MapClickedEventArgs,
// MapSpan, UseMauiMaps). A plain map without tiles: it keeps its pins (also those made from ItemsSource
// with ItemTemplate) and the region it was moved to; the host taps it with SendMapClicked(location).
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public sealed class MapSpan
    {
        /// <summary>
        /// The two degree spans are ignored and only the centre is kept, unlike MAUI's MapSpan,
        /// which also keeps them as LatitudeDegrees and LongitudeDegrees.
        /// </summary>
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees) => Center = center;

        public Location Center { get; }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType
    {
        Place
    }

    public class Pin : Element
    {
        public static readonly BindableProperty LocationProperty = BindableProperty.Create(nameof(Location), typeof(Location), typeof(Pin));
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Place);

        public Location Location { get => (Location)GetValue(LocationProperty); set => SetValue(LocationProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Location location) => Location = location;

        public Location Location { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(Map), propertyChanged: (b, o, n) => ((Map)b).MakePins());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate), typeof(Map), propertyChanged: (b, o, n) => ((Map)b).MakePins());

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;

        // Host: the user tapped the map at this place.
        public void SendMapClicked(Location location) => MapClicked?.Invoke(this, new MapClickedEventArgs(location));

        void MakePins()
        {
            if (ItemsSource == null || ItemTemplate == null)
                return;
            Pins.Clear();
            foreach (var item in ItemsSource)
            {
                var pin = (Pin)ItemTemplate.CreateContent();
                pin.BindingContext = item;
                Pins.Add(pin);
            }
        }
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged, unlike MAUI's UseMauiMaps, which registers the map and
        /// pin handlers; with no platform map, the map has nothing to draw.
        /// </summary>
        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
    }
}
