// Stand-in for the Telerik.Reporting package: finds font files for PDFsharp where it finds none itself.
namespace Telerik.Reporting.Processing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using PdfSharp.Fonts;

    /// <summary>
    /// PDFsharp's fallback font resolver: every family it can't resolve is drawn with a sans
    /// font file found in the font folders (DejaVu Sans, Liberation Sans or Arial).
    /// </summary>
    internal sealed class PdfFontResolver : IFontResolver
    {
        private static readonly object Sync = new object();
        private static bool _registered;

        /// <summary>
        /// File names by style: regular, bold, italic, bold italic.
        /// </summary>
        private static readonly string[][] Candidates =
        {
            new[] { "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "arial.ttf" },
            new[] { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "arialbd.ttf" },
            new[] { "DejaVuSans-Oblique.ttf", "LiberationSans-Italic.ttf", "ariali.ttf" },
            new[] { "DejaVuSans-BoldOblique.ttf", "LiberationSans-BoldItalic.ttf", "arialbi.ttf" },
        };

        private readonly Lazy<Dictionary<string, string>> _files = new Lazy<Dictionary<string, string>>(FindFontFiles);

        /// <summary>
        /// Sets the resolver once, unless the program has set its own.
        /// </summary>
        public static void Register()
        {
            lock (Sync)
            {
                if (_registered)
                    return;
                _registered = true;
                if (GlobalFontSettings.FontResolver != null || GlobalFontSettings.FallbackFontResolver != null)
                    return;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    try
                    {
                        GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                    }
                    catch (InvalidOperationException)
                    {
                        // Already fixed by the program.
                    }
                }
                GlobalFontSettings.FallbackFontResolver = new PdfFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var path = Find(Candidates[(bold ? 1 : 0) + (italic ? 2 : 0)]);
            if (path != null)
                return new FontResolverInfo(path);
            path = Find(Candidates[0])
                ?? throw new InvalidOperationException("No font file for the PDF report was found (e.g. DejaVuSans.ttf of the fonts-dejavu-core package).");
            return new FontResolverInfo(path, bold, italic);
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);

        private string Find(IEnumerable<string> names)
        {
            foreach (var name in names)
            {
                if (_files.Value.TryGetValue(name, out var path))
                    return path;
            }
            return null;
        }

        /// <summary>
        /// The TrueType files of the font folders by file name (first found wins).
        /// </summary>
        private static Dictionary<string, string> FindFontFiles()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            var dataDirs = Environment.GetEnvironmentVariable("XDG_DATA_DIRS");
            var folders = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts"),
                Path.Combine(string.IsNullOrEmpty(dataHome) ? Path.Combine(home, ".local", "share") : dataHome, "fonts"),
                Path.Combine(home, ".fonts"),
            };
            // The XDG default data folders when the variable is not set.
            folders.AddRange((string.IsNullOrEmpty(dataDirs) ? "/usr/local/share:/usr/share" : dataDirs)
                .Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(dir => Path.Combine(dir, "fonts")));

            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                try
                {
                    foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                    {
                        var name = Path.GetFileName(file);
                        if (!files.ContainsKey(name))
                            files[name] = file;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // A folder that can't be read holds no usable fonts.
                }
            }
            return files;
        }
    }
}
