// Stand-in for Xamarin.Forms.GoogleMaps.Map: holds its pins, selection and region, and raises the
// events of a person's taps, drags and selections, given through the methods below.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(
            nameof(SelectedPin), typeof(Pin), typeof(Map), null, BindingMode.TwoWay,
            propertyChanged: (map, oldPin, newPin) => ((Map)map).SelectedPinChanged?.Invoke(
                map, new SelectedPinChangedEventArgs((Pin)newPin)));

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        MapSpan region;

        public Map()
        {
            // A pin taken off the map does not stay selected.
            pins.CollectionChanged += (s, e) => SelectedPin = pins.Contains(SelectedPin) ? SelectedPin : null;
        }

        public event EventHandler<MapClickedEventArgs> MapClicked;
        public event EventHandler<PinDragEventArgs> PinDragEnd;
        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;

        public IList<Pin> Pins => pins;

        public Pin SelectedPin
        {
            get => (Pin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        // The region shown: null until MoveToRegion.
        public MapSpan VisibleRegion => region;

        public void MoveToRegion(MapSpan region, bool animate = true)
        {
            this.region = region ?? throw new ArgumentNullException(nameof(region));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        // The person taps the map at a point.
        public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));

        // The person drags a draggable pin of this map to a new position and lets go.
        public void SendPinDragEnd(Pin pin, Position newPosition)
        {
            if (!CheckOnMap(pin).IsDraggable)
            {
                throw new InvalidOperationException($"Pin '{pin.Label}' is not draggable.");
            }
            pin.Position = newPosition;
            PinDragEnd?.Invoke(this, new PinDragEventArgs(pin));
        }

        // The person selects a pin of this map; null clears the selection.
        public void SelectPin(Pin pin) => SelectedPin = pin == null ? null : CheckOnMap(pin);

        Pin CheckOnMap(Pin pin) => pins.Contains(pin ?? throw new ArgumentNullException(nameof(pin))) ? pin
            : throw new InvalidOperationException($"Pin '{pin.Label}' is not on the map.");
    }
}
