/*
 * String prefixes for model ids; the location, contents and info values match the literals passed
 * in the Location, Content and Information constructors.
 */
namespace BelbeLor.Core.Data.Models
{
    public static class ModelConstants
    {
        public const string AttachmentIdPrefix = "attachment-";

        public const string LocationIdPrefix = "location-";

        public const string ContentIdPrefix = "contents-";

        public const string AgentIdPrefix = "agent-";

        public const string InformationIdPrefix = "info-";
    }
}
