// Stands in for the Assign and Invoke extensions of Xamarin.CommunityToolkit.Markup, which is not served.
using System;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Stores the element in a variable while it is built inside an expression.
        /// </summary>
        public static T Assign<T>(this T element, out T variable)
        {
            variable = element;
            return element;
        }

        /// <summary>
        /// Runs an action on the element, e.g. to add event handlers, inside an expression.
        /// </summary>
        public static T Invoke<T>(this T element, Action<T> action)
        {
            action(element);
            return element;
        }
    }
}
