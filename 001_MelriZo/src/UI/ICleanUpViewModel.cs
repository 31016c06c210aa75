namespace MelriZo.UI
{
    public interface ICleanUpViewModel
    {
        /// <summary>
        /// Cleans up.
        /// </summary>
        void CleanUp();
    }
}
