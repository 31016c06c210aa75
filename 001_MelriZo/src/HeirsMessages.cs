/*
 * Holds string constants that serve as message names for a count change, record creation, update
 * and deletion, audio help playback and an audio help auto-play status check.
 */
namespace MelriZo
{
    public static class HeirsMessages
    {
        public const string CountChanged = "CountChanged";

        public const string RecordCreated = "RecordCreated";
        public const string RecordUpdated = "RecordUpdated";
        public const string RecordDeleted = "RecordDeleted";

        public const string AudioHelpPlayed = "AudioHelpPlayed";
        
        public const string AudioHelpAutoPlayStatusChecked = "AudioHelpAutoPlayStatusChecked";

    }
}
