using System.ComponentModel;

namespace MelriZo.UI.Edit
{
    public interface IEditFieldViewModel
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        string Value { get; }

        /// <summary>
        /// Declared here so listeners can follow changes to Value through this interface alone.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
