/*
 * Starts and stops speech-to-text recognition.
 */
namespace BelbeLor.Core.Interfaces
{
    public interface ISpeechToTextService
    {
        void StartSpeechToText();
        void StopSpeechToText();
    }
}
