namespace BelbeLor.Core.Interfaces
{
    /// <summary>
    /// Recognised text is likely delivered through the speech-to-text messages.
    /// </summary>
    public interface ISpeechToTextService
    {
        void StartSpeechToText();
        void StopSpeechToText();
    }
}
