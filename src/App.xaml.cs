/*
 * Sets up process-wide state when the WPF application starts, and saves user settings when it
 * exits. OnStartup fixes the culture first. It then stores the executable directory and the
 * version strings in static fields, which the read-only static properties expose to the rest of
 * the program. It fills any empty separator settings from the current culture before calling the
 * base startup. Those properties return null until OnStartup has run.
 */
using HivModellingTool.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace HivModellingTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private static string _executablePath;
        private static string _shortVersionString;
        private static string _longVersionString;

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            InitializeCultures();

            // Initialize paths
            _executablePath = GetExecutablePath();

            // Initialize version
            _shortVersionString = Assembly.GetEntryAssembly().GetName().Version.ToString(3);
            _longVersionString = "JALBETOR HIV Modelling Tool v." + _shortVersionString;

            //Excel Check
            var excelFeatureEnabled = true;
            // The flag is stored in the settings so other code can read it; when it is off,
            // template export is switched off as well.
            HivModellingTool.Properties.Settings.Default.ExcelFeatureEnabled = excelFeatureEnabled;
            if (!excelFeatureEnabled)
            {
                HivModellingTool.Properties.Settings.Default.ExportExcelTemplate = false;
            }

            // An empty setting means no separator has been chosen, so it takes the current
            // culture's value, e.g. "." as the decimal separator under en-GB.
            if (HivModellingTool.Properties.Settings.Default.DecimalSeparator == "") HivModellingTool.Properties.Settings.Default.DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (HivModellingTool.Properties.Settings.Default.ListSeparator == "") HivModellingTool.Properties.Settings.Default.ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            base.OnStartup(e);
        }

        public static string ExecutablePath
        {
            get { return _executablePath; }
        }

        public static string ShortVersionString
        {
            get { return _shortVersionString; }
        }

        public static string LongVersionString
        {
            get { return _longVersionString; }
        }

        protected override void OnExit(System.Windows.ExitEventArgs e)
        {
            // Save app settings
            HivModellingTool.Properties.Settings.Default.Save();

            base.OnExit(e);
        }

        /// <summary>Set the initial user interface culture.</summary>
        private static void InitializeCultures()
        {
            // The culture is en-GB whatever the machine locale. OverrideMetadata gives every
            // FrameworkElement a Language from the current culture's tag, replacing WPF's en-US
            // default for binding formats. It may run only once per process, because a second
            // override for the same type throws.
            var cultureInfo = new CultureInfo("en-GB");
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(System.Windows.FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private static string GetExecutablePath()
        {
            // CodeBase is a file URI; UriBuilder and UnescapeDataString turn it into a local path
            // with escapes such as %20 decoded, and the path's directory is returned.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string assemblyPath = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(assemblyPath);
        }
    }
}
