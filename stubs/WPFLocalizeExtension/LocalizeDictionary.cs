// Stand-in for the WPFLocalizeExtension package: the dictionary that looks keys up in the program's resources.
namespace WPFLocalizeExtension.Engine
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Holds the culture of the user interface and looks localization keys up in the program's
    /// resources ("ASSIST_Plus.Properties.Resources"), found in the entry assembly or, in the
    /// report process, in the loaded program assembly.
    /// </summary>
    public class LocalizeDictionary
    {
        private const string ResourceBaseName = "ASSIST_Plus.Properties.Resources";

        private ResourceManager _resourceManager;

        private LocalizeDictionary()
        {
            Culture = Thread.CurrentThread.CurrentUICulture;
        }

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        /// <summary>
        /// The culture keys are looked up in when no other is given.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// The resource stored under the key for the culture, or null if there is none.
        /// </summary>
        /// <param name="key">Localization key</param>
        /// <param name="target">Not used; keys are looked up the same for every element.</param>
        /// <param name="culture">The culture; null for <see cref="Culture"/>.</param>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            ResourceManager resourceManager = GetResourceManager();
            return resourceManager?.GetObject(key, culture ?? Culture);
        }

        private ResourceManager GetResourceManager()
        {
            if (_resourceManager == null)
            {
                // Searched again on each call until the program assembly is loaded.
                Assembly assembly = new[] { Assembly.GetEntryAssembly() }
                    .Concat(AppDomain.CurrentDomain.GetAssemblies())
                    .FirstOrDefault(a => a != null && !a.IsDynamic && a.GetManifestResourceNames().Contains(ResourceBaseName + ".resources"));
                if (assembly != null)
                {
                    _resourceManager = new ResourceManager(ResourceBaseName, assembly);
                }
            }
            return _resourceManager;
        }
    }
}
