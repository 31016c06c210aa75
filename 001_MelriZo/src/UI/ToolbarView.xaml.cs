/*
 * A reusable toolbar control that shows a title, an optional action icon with its command, and a
 * back icon with its command. Consumers set the bindable properties. Computed properties (font
 * image sources, brushes and icon visibility) are derived from them on each read. The inner layout
 * binds to the control itself. OnPropertyChanged re-raises notifications for the computed
 * properties whenever one of their source properties changes, so the layout refreshes.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolbarView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(ToolbarView), default(string));

        /// <summary>
        /// This default applies until a consumer sets IconBackgroundColor, and IconBackgroundBrush
        /// is built from whichever value is current.
        /// </summary>
        public static readonly BindableProperty IconBackgroundColorProperty =
            BindableProperty.Create("IconBackgroundColor", typeof(Color), typeof(ToolbarView), Color.FromHex("347C17"));

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create("IconColor", typeof(Color), typeof(ToolbarView), Color.White);

        public static readonly BindableProperty BackIconBackgroundColorProperty =
            BindableProperty.Create("BackIconBackgroundColor", typeof(Color), typeof(ToolbarView), Color.Transparent);

        public static readonly BindableProperty BackIconColorProperty =
            BindableProperty.Create("BackIconColor", typeof(Color), typeof(ToolbarView), Color.Black);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(string), typeof(ToolbarView));

        public static readonly BindableProperty BackIconProperty =
            BindableProperty.Create("BackIcon", typeof(string), typeof(ToolbarView));

        /// <summary>
        /// The property is typed as Command, not ICommand, so a bound value must be a Command
        /// instance to pass the bindable property's type check.
        /// </summary>
        public static readonly BindableProperty IconCommandProperty =
            BindableProperty.Create("IconCommand", typeof(Command), typeof(ToolbarView), default(Command));

        /// <summary>
        /// Consumers set this flag separately, and nothing in this class derives it from Icon,
        /// unlike IsIconVisible.
        /// </summary>
        public static readonly BindableProperty HasIconProperty =
            BindableProperty.Create("HasIcon", typeof(bool), typeof(ToolbarView), default(bool));

        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create("BackCommand", typeof(Command), typeof(ToolbarView));

        /// <summary>
        /// This is recomputed on every read from BackIcon and BackIconColor, so bindings only pick
        /// up a new value when OnPropertyChanged raises this property's name.
        /// </summary>
        public FontImageSource BackIconFontImageSource =>
            IconFontSetup.GetFontImageSource(BackIcon, BackIconColor);

        public FontImageSource IconFontImageSource =>
            IconFontSetup.GetFontImageSource(Icon, IconColor);

        /// <summary>
        /// Each read creates a new brush from the current color, and there is no cached instance to
        /// keep in sync.
        /// </summary>
        public Brush BackIconBackgroundBrush => new SolidColorBrush(BackIconBackgroundColor);

        public Brush IconBackgroundBrush => new SolidColorBrush(IconBackgroundColor);

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Icon
        {
            get => (string) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Color IconColor
        {
            get => (Color) GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public Color IconBackgroundColor
        {
            get => (Color) GetValue(IconBackgroundColorProperty);
            set => SetValue(IconBackgroundColorProperty, value);
        }

        public Color BackIconColor
        {
            get => (Color) GetValue(BackIconColorProperty);
            set => SetValue(BackIconColorProperty, value);
        }

        public Color BackIconBackgroundColor
        {
            get => (Color) GetValue(BackIconBackgroundColorProperty);
            set => SetValue(BackIconBackgroundColorProperty, value);
        }

        public string BackIcon
        {
            get => (string) GetValue(BackIconProperty);
            set => SetValue(BackIconProperty, value);
        }

        public Command IconCommand
        {
            get => (Command) GetValue(IconCommandProperty);
            set => SetValue(IconCommandProperty, value);
        }

        public bool HasIcon
        {
            get => (bool) GetValue(HasIconProperty);
            set => SetValue(HasIconProperty, value);
        }

        public Command BackCommand
        {
            get => (Command) GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        /// <summary>
        /// This is false for both null and an empty string, so setting Icon to "" hides the icon
        /// just as leaving it unset does.
        /// </summary>
        public bool IsIconVisible => !string.IsNullOrEmpty(Icon);

        public ToolbarView()
        {
            InitializeComponent();
            // Setting this after InitializeComponent goes through SetValue, so the back icon's
            // computed properties are notified. A BackIcon given in consuming XAML is applied
            // later and overrides this default.
            BackIcon = "fas-arrow-left";
            // Only the inner layout binds to this control, so its bindings resolve against the
            // properties above. The ToolbarView's own BindingContext keeps inheriting from the
            // page, so bindings like Text="{Binding ...}" on the control still reach the page
            // model.
            _layout.BindingContext = this;
        }

        /// <summary>
        /// The computed properties have no bindable backing, so their change notifications must be
        /// raised here by hand.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base call comes first, so the source property's notification goes out before
            // those of its dependents.
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // For example, setting Icon raises Icon, then IsIconVisible, IconFontImageSource
                // and IconBackgroundBrush. Those nested calls use names outside this switch, so
                // the recursion stops after one level.
                case nameof(Icon):
                case nameof(IconColor):
                case nameof(IconBackgroundColor):
                    OnPropertyChanged(nameof(IsIconVisible));
                    OnPropertyChanged(nameof(IconFontImageSource));
                    OnPropertyChanged(nameof(IconBackgroundBrush));
                    break;
                case nameof(BackIcon):
                case nameof(BackIconColor):
                case nameof(BackIconBackgroundColor):
                    OnPropertyChanged(nameof(IsIconVisible));
                    OnPropertyChanged(nameof(BackIconFontImageSource));
                    OnPropertyChanged(nameof(BackIconBackgroundBrush));
                    break;
            }
        }
    }
}
