// Stands in for FFImageLoading's image transformation contract, which is not served: what CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
