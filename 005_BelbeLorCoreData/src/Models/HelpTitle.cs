/*
 * Help list entry: a string id and a display title.
 */
namespace BelbeLor.Core.Data.Models
{
    public class HelpTitle
    {
        public string Id { get; set; }

        public string Title { get; set; }
    }
}
