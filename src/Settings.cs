using Talrorio.Depot.Properties;
using System;

/*
 * Just as a wrapper to simplify access
 * of application settings
*/

namespace Talrorio.Depot.App
{
    /// <summary>
    /// Static wrapper around its own Settings instance, separate from Settings.Default, so values
    /// saved here go through this instance only.
    /// </summary>
    public static class Settings
    {
        #region Instance fields
        /// <summary>
        /// The field is initialised on load, so the null check in Save never fails.
        /// </summary>
        static readonly Talrorio.Depot.Properties.Settings _settings = new Talrorio.Depot.Properties.Settings();

        /// <summary>
        /// Beginning of filter period defined
        /// by user
        /// </summary>
        public static DateTime FilterStart
        {
            get { return _settings.FilterStart; }
            set { _settings.FilterStart = value; }
        }

        /// <summary>
        /// End of filter period defined
        /// by user
        /// </summary>
        public static DateTime FilterEnd
        {
            get { return _settings.FilterEnd; }
            set { _settings.FilterEnd = value; }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Writes FilterStart and FilterEnd to the user settings; until then changes stay in
        /// memory.
        /// </summary>
        public static void Save()
        {
            if (_settings != null)
            {
                _settings.Save();
            }
        }
        #endregion
    }
}
