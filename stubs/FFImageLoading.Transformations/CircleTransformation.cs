// Stands in for FFImageLoading's CircleTransformation, which is not served: marks a CachedImage as cropped to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
