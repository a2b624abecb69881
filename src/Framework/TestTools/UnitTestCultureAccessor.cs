/*
 * Lets tests pin the culture and UI culture; while a field is null, the matching property reads
 * the thread's current culture instead.
 */
using System.Globalization;
using EPiServer.Framework.Localization;

namespace EPiServer.Framework.TestTools
{
    internal class UnitTestCultureAccessor : ICurrentCultureAccessor
    {
        /// <summary>
        /// Public, so tests can set them directly; assigning null through a field or a property
        /// restores the fallback to the thread culture.
        /// </summary>
        public CultureInfo _currentUICulture, _currentCulture;

        public CultureInfo CurrentUICulture
        {
            get
            {
                return _currentUICulture ?? CultureInfo.CurrentUICulture;
            }
            set
            {
                _currentUICulture = value;
            }
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                return _currentCulture ?? CultureInfo.CurrentCulture;
            }
            set
            {
                _currentCulture = value;
            }
        }
    }
}
