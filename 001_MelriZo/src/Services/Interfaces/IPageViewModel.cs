namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Marks a view model that the navigation service can show as a page.
    /// </summary>
    public interface IPageViewModel
    {
    }

    /// <summary>
    /// Extends the non-generic IPageViewModel, so parameterised view models can also be used where
    /// a plain page view model is expected.
    /// </summary>
    public interface IPageViewModel<T> : IPageViewModel
    {
        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        /// <value>
        /// The parameter.
        /// </value>
        T Parameter { get; set; }

    }
}
