/*
 * Content category with an integer id, a title, a prompt message for the user, and a room filters
 * string.
 */
namespace BelbeLor.Core.Data.Models
{
    public class Category
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string PromptUserMessage { get; set; }

        public string RoomFilters { get; set; }
    }
}
