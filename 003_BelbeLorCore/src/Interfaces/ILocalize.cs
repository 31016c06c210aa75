/*
 * Reads and sets the culture used for localization.
 */
using System.Globalization;

namespace BelbeLor.Core.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
