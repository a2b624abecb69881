/*
 * Switches the thread culture, the UI culture and a content-language entry in ContextCache for the
 * life of the scope, and writes the captured values back on Dispose. The constructor resolves the
 * names and applies them at once through ReplaceCulture, which records the originals before
 * changing anything, so setting the properties after construction has no effect on the thread.
 * Dispose writes to the thread that calls it.
 */
using System;
using System.Globalization;
using System.Threading;
using EPiServer.Framework;

namespace EPiServer.TestTools
{
    internal class CultureScope : IDisposable
    {
        private const string PreferredContentLanguageContextKey = "EPiServer:ContentLanguage";

        private CultureInfo _originalContentCulture;
        private bool _contentCultureReplaced;
        private CultureInfo _originalCulture;
        private CultureInfo _originalUICulture;

        public CultureScope(string contentCulture = null, string culture = null, string uiCulture = null)
        {
            if (contentCulture != null)
            {
                // GetCultureInfo throws CultureNotFoundException for an unknown name, so a bad
                // name fails before anything is replaced.
                ContentCulture = CultureInfo.GetCultureInfo(contentCulture);
            }
            if (culture != null)
            {
                Culture = CultureInfo.GetCultureInfo(culture);
            }
            if (uiCulture != null || culture != null)
            {
                // The UI culture falls back to the culture: new CultureScope(culture: "sv") sets
                // both to sv, while uiCulture alone changes only the UI culture.
                UICulture = CultureInfo.GetCultureInfo(uiCulture ?? culture);
            }
            ReplaceCulture();
        }

        public CultureInfo ContentCulture { get; set; }
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }

        private void ReplaceCulture()
        {
            _originalCulture = Thread.CurrentThread.CurrentCulture;
            _originalUICulture = Thread.CurrentThread.CurrentUICulture;

            if (ContentCulture != null)
            {
                // The previous entry may be absent or not a CultureInfo; then null is recorded and
                // that null is written back on Dispose.
                _originalContentCulture = ContextCache.Current[PreferredContentLanguageContextKey] as CultureInfo;
                _contentCultureReplaced = true;
                ContextCache.Current[PreferredContentLanguageContextKey] = ContentCulture;
            }
            if (Culture != null)
            {
                Thread.CurrentThread.CurrentCulture = Culture;
            }
            if (UICulture != null || Culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = UICulture ?? Culture;
            }
        }

        public void Dispose()
        {
            if (_contentCultureReplaced)
            {
                // Each flag and field is cleared after restoring, so a second Dispose changes
                // nothing.
                ContextCache.Current[PreferredContentLanguageContextKey] = _originalContentCulture;
                _originalContentCulture = null;
                _contentCultureReplaced = false;
            }
            if (_originalCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = _originalCulture;
                _originalCulture = null;
            }
            if (_originalUICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = _originalUICulture;
                _originalUICulture = null;
            }
        }
    }
}
