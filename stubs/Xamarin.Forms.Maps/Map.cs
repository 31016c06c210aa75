// Stands in for the map view of Xamarin.Forms.Maps, which is not served: it keeps the region it was moved to.
using System;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
