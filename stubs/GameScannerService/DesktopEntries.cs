// Stand-in: the game detection of the stand-in scanner service. On Linux, installed games are the XDG desktop
// entries (applications/*.desktop under XDG_DATA_HOME and XDG_DATA_DIRS) whose Categories include Game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.Stubs.GameScannerService
{
    public static class DesktopEntries
    {
        /// <summary>The XDG applications folders, the most important first.</summary>
        public static List<string> DefaultDirectories()
        {
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(home))
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            string dirs = Environment.GetEnvironmentVariable("XDG_DATA_DIRS");
            if (string.IsNullOrEmpty(dirs))
                dirs = "/usr/local/share:/usr/share";
            return new[] { home }.Concat(dirs.Split(':')).Where(d => d.Length > 0)
                .Select(d => Path.Combine(d, "applications")).ToList();
        }

        /// <summary>
        /// The desktop file id of path below dir ("sub/foo.desktop" gives "sub-foo"), as XDG names entries.
        /// </summary>
        private static string EntryId(string dir, string path)
        {
            string relative = path.Substring(dir.TrimEnd('/').Length + 1);
            return relative.Substring(0, relative.Length - ".desktop".Length).Replace('/', '-');
        }

        /// <summary>Reads every game entry; an id found in an earlier folder hides the same id in later ones.</summary>
        public static IEnumerable<GameSignature> Scan(IEnumerable<string> directories, Func<bool> cancelled)
        {
            var seen = new HashSet<string>();
            foreach (string dir in directories.Where(Directory.Exists))
            {
                foreach (string path in Directory.GetFiles(dir, "*.desktop", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                {
                    if (cancelled())
                        yield break;
                    string id = EntryId(dir, path);
                    if (!seen.Add(id))
                        continue;
                    GameSignature game = Read(id, path);
                    if (game != null)
                        yield return game;
                }
            }
        }

        /// <summary>The game a desktop entry describes, or null when it is no shown game application.</summary>
        public static GameSignature Read(string id, string path)
        {
            var keys = new Dictionary<string, string>();
            bool inEntry = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                    inEntry = line == "[Desktop Entry]";
                else if (inEntry && line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    string key = line.Substring(0, eq).Trim();
                    if (!keys.ContainsKey(key))
                        keys[key] = line.Substring(eq + 1).Trim();
                }
            }
            Func<string, string> get = k => keys.ContainsKey(k) ? keys[k] : null;
            if (get("Type") != "Application" || get("Hidden") == "true" || get("NoDisplay") == "true"
                || string.IsNullOrEmpty(get("Exec")) || !(get("Categories") ?? "").Split(';').Contains("Game"))
                return null;

            List<string> exec = SplitExec(get("Exec"));
            if (exec.Count == 0)
                return null;
            return new GameSignature
            {
                DisplayName = get("Name") ?? id,
                GameID = id,
                EntryGUID = StableGuid(id),
                PlatForm = GameSignature.GamePlatform.LINUX,
                Source = GameSignature.GameSource.DIRECT,
                DetectingMethod = GameSignature.DetectMethod.DEEP_SEARCH,
                LaunchExe = ResolveProgram(exec[0]),
                LaunchParams = string.Join(" ", exec.Skip(1).Select(a => a.Contains(" ") ? "\"" + a + "\"" : a)),
                DefaultFolder = get("Path"),
                DisplayIconPath = get("Icon"),
                RegistryKey = path
            };
        }

        /// <summary>Splits an Exec value into arguments, honouring quotes and dropping the %f/%U... field codes.</summary>
        private static List<string> SplitExec(string exec)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < exec.Length; i++)
            {
                char c = exec[i];
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == '\\' && quoted && i + 1 < exec.Length) current.Append(exec[++i]);
                else if (c == ' ' && !quoted)
                {
                    if (any || current.Length > 0) args.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else current.Append(c);
            }
            if (any || current.Length > 0)
                args.Add(current.ToString());
            return args.Where(a => !(a.Length == 2 && a[0] == '%' && a[1] != '%')).Select(a => a.Replace("%%", "%")).ToList();
        }

        /// <summary>A program name without a slash is looked up in PATH; otherwise it is taken as it stands.</summary>
        public static string ResolveProgram(string program)
        {
            if (program.Contains("/"))
                return program;
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':'))
            {
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, program)))
                    return Path.Combine(dir, program);
            }
            return program;
        }

        /// <summary>The same key always gives the same EntryGUID, so a rescan finds a game under its old entry.</summary>
        public static Guid StableGuid(string key)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key)));
        }
    }
}
