// Stand-in for Intel.SSR.Formats.Ini.ini, the outside INI file class that HostControlINIOperations
// uses; it hands the work on to the ini-parser-netstandard package.
using System.IO;
using IniParser;
using IniParser.Model;

namespace Intel.SSR.Formats.Ini
{
    public class ini
    {
        private readonly string path;
        private readonly FileIniDataParser parser = new FileIniDataParser();

        public ini(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value, or "" where the file, the section or the key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            return Load()[section][key] ?? string.Empty;
        }

        /// <summary>
        /// Creates or updates the file.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            IniData data = File.Exists(path) ? Load() : new IniData();
            data[section][key] = value;
            parser.WriteFile(path, data);
        }

        private IniData Load()
        {
            return parser.ReadFile(path);
        }
    }
}
