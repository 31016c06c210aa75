/*
 * Attaching looks up the named event by reflection and subscribes OnEvent to it. The behavior also
 * mirrors the view's binding context. Detaching undoes both. EventName must be set before
 * attaching, because it is read only in OnAttachedTo.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeLor.Core.UI.Behaviors
{
    /// <summary>
    /// Runs Command when the event named EventName fires on the view, passing the event arguments
    /// through Converter when one is set.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Kept so the binding-context handler can read the view's current context.
        /// </summary>
        private View associatedObject;
        private EventInfo eventInfo;
        /// <summary>
        /// The same delegate instance is needed to unsubscribe on detach.
        /// </summary>
        private Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            this.associatedObject = bindable;

            // A behavior does not inherit the binding context, so Command binds against the view's.
            this.BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += this.OnBindingContextChanged;

            // An unknown or misspelled event name fails at attach time, not silently at run time.
            this.eventInfo = bindable.GetType().GetRuntimeEvent(this.EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {this.EventName}.");
            // OnEvent takes (object, object), so it can be bound to any event's delegate type. The
            // sender and event-args types narrow to object.
            this.eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(this.OnEvent))
                .CreateDelegate(this.eventInfo.EventHandlerType, this);
            this.eventInfo.AddEventHandler(bindable, this.eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check covers an attach that threw before eventInfo was set.
            this.eventInfo?.RemoveEventHandler(bindable, this.eventHandler);
            bindable.BindingContextChanged -= this.OnBindingContextChanged;
            // Clearing the context stops Command from binding to a view model that is no longer
            // shown.
            this.BindingContext = null;
            this.associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // Without this, a view that gets its context after attaching would leave Command
            // unbound.
            this.BindingContext = this.associatedObject.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // The converter's result, not the raw event args, becomes the command parameter. No
            // converter parameter is passed.
            var parameter = this.Converter != null
                ? this.Converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                : eventArgs;

            // A command whose CanExecute is false for this parameter is skipped, not run.
            if (this.Command != null && this.Command.CanExecute(parameter))
            {
                this.Command.Execute(parameter);
            }
        }
    }
}
