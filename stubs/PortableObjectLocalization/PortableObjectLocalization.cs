// Stand-in for the PO-file localization package that the server and the console call
// (AddPortableObjectLocalization); that package is not served here. It reads the gettext
// text catalogs {ResourcesPath}/{culture}.po (msgid -> msgstr) for the current UI culture,
// falls back to the parent culture, and returns the key when no entry exists.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Microsoft.Extensions.Localization;

namespace OrchardCore.Localization
{
    public class PortableObjectStringLocalizer : IStringLocalizer
    {
        private static readonly ConcurrentDictionary<string, IReadOnlyDictionary<string, string>> Catalogs = new();
        private readonly string _directory;

        public PortableObjectStringLocalizer(string directory) => _directory = directory;

        public LocalizedString this[string name] => Find(name, name);

        public LocalizedString this[string name, params object[] arguments] =>
            Find(name, string.Format(this[name].Value, arguments));

        /// <summary>
        /// GetAllStrings ignores includeParentCultures and lists only the current UI culture's
        /// catalog, whereas OrchardCore's localizer also adds parent-culture entries when it is
        /// true.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
            Catalog(CultureInfo.CurrentUICulture).Select(e => new LocalizedString(e.Key, e.Value));

        private LocalizedString Find(string name, string value)
        {
            for (var culture = CultureInfo.CurrentUICulture; culture.Name != string.Empty; culture = culture.Parent)
            {
                if (Catalog(culture).TryGetValue(name, out var text))
                {
                    return new LocalizedString(name, value == name ? text : value);
                }
            }
            return new LocalizedString(name, value, resourceNotFound: true);
        }

        private IReadOnlyDictionary<string, string> Catalog(CultureInfo culture) =>
            Catalogs.GetOrAdd(Path.GetFullPath(Path.Combine(_directory, culture.Name + ".po")), Read);

        // Reads msgid/msgstr pairs, with continued "..." lines and the usual escapes.
        private static IReadOnlyDictionary<string, string> Read(string path)
        {
            var entries = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return entries;
            }
            string? id = null, current = null;
            var text = new StringBuilder();
            void Flush()
            {
                if (current == "msgstr" && !string.IsNullOrEmpty(id) && text.Length > 0)
                {
                    entries[id] = text.ToString();
                }
            }
            foreach (var raw in File.ReadLines(path))
            {
                var line = raw.Trim();
                // Only "msgid " and "msgstr " lines start an entry, so msgctxt contexts and plural
                // forms (msgid_plural, msgstr[n]) are not read: a plural entry yields nothing, and
                // an id under several contexts keeps the last translation read, where OrchardCore
                // keeps them apart.
                if (line.StartsWith("msgid ", StringComparison.Ordinal) || line.StartsWith("msgstr ", StringComparison.Ordinal))
                {
                    if (current == "msgid")
                    {
                        id = text.ToString();
                    }
                    else
                    {
                        Flush();
                    }
                    current = line[..line.IndexOf(' ')];
                    text.Clear().Append(Unquote(line[(current.Length + 1)..]));
                }
                else if (line.StartsWith('"') && current != null)
                {
                    text.Append(Unquote(line));
                }
            }
            Flush();
            return entries;
        }

        private static string Unquote(string s) =>
            s.Trim().Trim('"').Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\"", "\"").Replace("\\\\", "\\");
    }

    public class PortableObjectStringLocalizerFactory : IStringLocalizerFactory
    {
        private readonly string _directory;

        public PortableObjectStringLocalizerFactory(string directory) => _directory = directory;

        public IStringLocalizer Create(Type resourceSource) => new PortableObjectStringLocalizer(_directory);

        public IStringLocalizer Create(string baseName, string location) => new PortableObjectStringLocalizer(_directory);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using Microsoft.Extensions.Localization;
    using OrchardCore.Localization;

    public static class PortableObjectLocalizationServiceCollectionExtensions
    {
        public static IServiceCollection AddPortableObjectLocalization(this IServiceCollection services, Action<LocalizationOptions> setupAction)
        {
            var options = new LocalizationOptions();
            setupAction(options);
            services.AddSingleton<IStringLocalizerFactory>(new PortableObjectStringLocalizerFactory(options.ResourcesPath));
            services.AddTransient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>));
            return services;
        }
    }
}
