/*
 * Help detail payload holding one Content string for a help topic.
 */
namespace BelbeLor.Core.Data.Models
{
    public class HelpDetail
    {
        public string Content { get; set; }
    }
}
