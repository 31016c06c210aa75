/*
 * The constructor builds five Image views in a horizontal row once. Every bindable property change
 * calls UpdateStars, which only swaps each image's Source. Until a property changes, the stars
 * show no image.
 */
using System;
using Xamarin.Forms;

namespace BelbeLor.Core.UI.Controls
{
    /// <summary>
    /// How finely a rating is shown.
    /// </summary>
    public enum RatingPrecision
    {
        /// <summary>
        /// Whole stars: the rating is rounded to the nearest star.
        /// </summary>
        Full,
    }

    /// <summary>
    /// Shows a rating as a row of five stars, full up to the rating and empty after it.
    /// </summary>
    public class RatingControl : ContentView
    {
        /// <summary>
        /// Also sizes the stars array and both loops. Changing it changes how many images are built
        /// and filled.
        /// </summary>
        private const int StarCount = 5;

        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(double), typeof(RatingControl), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((RatingControl)bindable).UpdateStars());

        public static readonly BindableProperty PrecisionProperty =
            BindableProperty.Create(nameof(Precision), typeof(RatingPrecision), typeof(RatingControl), RatingPrecision.Full,
                propertyChanged: (bindable, oldValue, newValue) => ((RatingControl)bindable).UpdateStars());

        public static readonly BindableProperty ImageFullStarProperty =
            BindableProperty.Create(nameof(ImageFullStar), typeof(ImageSource), typeof(RatingControl), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RatingControl)bindable).UpdateStars());

        public static readonly BindableProperty ImageEmptyStarProperty =
            BindableProperty.Create(nameof(ImageEmptyStar), typeof(ImageSource), typeof(RatingControl), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RatingControl)bindable).UpdateStars());

        /// <summary>
        /// Kept so UpdateStars can change sources without rebuilding the row.
        /// </summary>
        private readonly Image[] stars = new Image[StarCount];

        public RatingControl()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (int i = 0; i < StarCount; i++)
            {
                this.stars[i] = new Image();
                row.Children.Add(this.stars[i]);
            }

            this.Content = row;
        }

        public double Rating
        {
            get => (double)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public RatingPrecision Precision
        {
            get => (RatingPrecision)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        public ImageSource ImageFullStar
        {
            get => (ImageSource)GetValue(ImageFullStarProperty);
            set => SetValue(ImageFullStarProperty, value);
        }

        public ImageSource ImageEmptyStar
        {
            get => (ImageSource)GetValue(ImageEmptyStarProperty);
            set => SetValue(ImageEmptyStarProperty, value);
        }

        /// <summary>
        /// Reads only Rating, ImageFullStar and ImageEmptyStar. Precision merely triggers a redraw.
        /// </summary>
        private void UpdateStars()
        {
            // The rating rounds to the nearest whole star, with halves going up. For example, 3.5
            // gives 4 and 2.49 gives 2. With banker's rounding, 0.5 would give 0 and 2.5 would
            // give 2.
            var fullStars = (int)Math.Round(this.Rating, MidpointRounding.AwayFromZero);
            for (int i = 0; i < StarCount; i++)
            {
                // A rating above 5 fills all five stars. A rating of zero or below leaves all five
                // empty. A null image source leaves that star blank.
                this.stars[i].Source = i < fullStars ? this.ImageFullStar : this.ImageEmptyStar;
            }
        }
    }
}
