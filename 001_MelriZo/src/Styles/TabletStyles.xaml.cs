namespace MelriZo.Styles {
    
    
    /// <summary>
    /// TabletStyles
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TabletStyles : global::Xamarin.Forms.ResourceDictionary {
        
        /// <summary>
        /// One shared dictionary built at type load, so every merge reuses these resources without
        /// parsing the XAML again.
        /// </summary>
        public static TabletStyles SharedInstance { get; private set; } = new TabletStyles();

        /// <summary>
        /// Loads the compiled XAML resources; without it the dictionary stays empty.
        /// </summary>
        public TabletStyles() => InitializeComponent();
    }
}
