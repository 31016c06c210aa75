/*
 * Provides a Xamarin.Forms action bar whose view model comes from the Autofac container. Changes
 * to the help filename and print action are pushed into the view model through bindable-property
 * callbacks, while the help and print icon flags stay on the view. When the view model reports
 * audio playing, the speaker button pulses in a repeating scale animation until playback stops.
 */
using System;
using Autofac;
using MelriZo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core;

namespace MelriZo.UI.ActionBar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionBarView : ContentView
    {
        public static readonly BindableProperty FormsHelpFilenameProperty =
            BindableProperty.Create(nameof(FormsHelpFilename), typeof(string), typeof(ActionBarView), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                // The callback runs only when the value changes, and a null value reaches the view
                // model as a null filename.
                if (bindable is ActionBarView actionBarView)
                    actionBarView.ViewModel.FormsHelpFilename = newValue?.ToString();
            });

        public static readonly BindableProperty PrintActionProperty =
            BindableProperty.Create(nameof(PrintAction), typeof(Action), typeof(ActionBarView), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ActionBarView actionBarView)
                    actionBarView.ViewModel.PrintAction = newValue as Action;
            });

        /// <summary>
        /// Defaults to hidden (false), while the print icon defaults to shown (true); both bind
        /// TwoWay by default.
        /// </summary>
        public static readonly BindableProperty ShowHelpIconProperty =
            BindableProperty.Create(nameof(ShowHelpIcon), typeof(bool), typeof(ActionBarView), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowPrintIconProperty =
            BindableProperty.Create(nameof(ShowPrintIcon), typeof(bool), typeof(ActionBarView), true, BindingMode.TwoWay);

        private bool animateSpeaker = false;

        public ActionBarView()
        {
            InitializeComponent();

            using (var scope = AppIocSetup.Container.BeginLifetimeScope())
            {
                ViewModel = scope.Resolve<ActionBarViewModel>();
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                // ViewModel is an auto-property with no change notification, so this call lets
                // XAML bindings to it re-read the freshly resolved instance.
                OnPropertyChanged(nameof(ViewModel));
            }
        }

        public ActionBarViewModel ViewModel { get; set; }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.AudioPlayStatus))
            {
                if (ViewModel.AudioPlayStatus == AudioPlayStatus.Playing)
                {
                    animateSpeaker = true;
                    // The callback returns false, so the timer fires once and the animation starts
                    // 100 ms after playback begins.
                    Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                    {
                        AnimateSpeaker();
                        return false;
                    });
                }
                else
                {
                    // Clearing the flag makes the animation's repeat check return false, so
                    // pulsing stops once the current cycle finishes.
                    animateSpeaker = false;
                }
            }
        }

        public string FormsHelpFilename
        {
            get => (string)GetValue(FormsHelpFilenameProperty);
            set => SetValue(FormsHelpFilenameProperty, value);
        }

        public Action PrintAction
        {
            get => (Action)GetValue(PrintActionProperty);
            set => SetValue(PrintActionProperty, value);
        }

        public bool ShowHelpIcon
        {
            get => (bool)GetValue(ShowHelpIconProperty);
            set => SetValue(ShowHelpIconProperty, value);
        }

        public bool ShowPrintIcon
        {
            get => (bool)GetValue(ShowPrintIconProperty);
            set => SetValue(ShowPrintIconProperty, value);
        }

        private void AnimateSpeaker()
        {
            var animation = new Animation();
            // Over a 200 ms cycle this gives 0–66 ms shrinking 1→0.9, 66–134 ms growing 0.9→1.1,
            // and 134–200 ms returning to 1.
            animation.Add(0, 0.33, new Animation(v => AudioButton.Scale = v, 1, .9, Easing.Linear));
            animation.Add(0.33, 0.67, new Animation(v => AudioButton.Scale = v, .9, 1.1, Easing.Linear));
            animation.Add(0.67, 1, new Animation(v => AudioButton.Scale = v, 1.1, 1, Easing.Linear));
            // The animation ticks every 16 ms, and the last argument rereads animateSpeaker after
            // each cycle to decide whether to repeat.
            animation.Commit(this, nameof(AnimateSpeaker), 16, 200, null, null, () => animateSpeaker);
        }
    }
}
