using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace MelriZo.UX
{
    /// <summary>
    /// Attached TapCommand property that runs the command when the view is tapped.
    /// </summary>
    public static class Touch
    {
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(Touch), null, propertyChanged: PropertyChanged);

        public static void SetTapCommand(BindableObject view, ICommand value) => view.SetValue(TapCommandProperty, value);

        public static ICommand GetTapCommand(BindableObject view) => (ICommand)view.GetValue(TapCommandProperty);

        /// <summary>
        /// A new command replaces the tap recognizer of the previous one, so a view never runs
        /// two commands for one tap.
        /// </summary>
        private static void PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                var oldRecognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>()
                    .FirstOrDefault(g => oldValue != null && g.Command == oldValue);
                if (oldRecognizer != null)
                {
                    view.GestureRecognizers.Remove(oldRecognizer);
                }

                if (newValue is ICommand command)
                {
                    view.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
                }
            }
        }
    }
}
