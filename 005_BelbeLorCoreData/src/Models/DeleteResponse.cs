/*
 * Delete result carrying a single integer Count.
 */
namespace BelbeLor.Core.Data.Models
{
    public class DeleteResponse
    {
        public int Count { get; set; }
    }
}
