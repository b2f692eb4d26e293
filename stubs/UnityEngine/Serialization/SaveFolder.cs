// Stand-in settings for where the engine's saves live (no device storage here): ES3 and PlayerPrefs files go under SaveFolder.Path.
using System;
using System.IO;

namespace UnityStandIn
{
    public static class SaveFolder
    {
        static string path;

        // GAME_SAVE_DIR, else "saves" under the current directory; tests set a fresh folder. Created on first use.
        public static string Path
        {
            get
            {
                if (path == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                    path = string.IsNullOrEmpty(env) ? System.IO.Path.Combine(Directory.GetCurrentDirectory(), "saves") : env;
                }
                string full = System.IO.Path.GetFullPath(path);
                Directory.CreateDirectory(full);
                return full;
            }
            set
            {
                path = value;
            }
        }

        // A file name as given by the game (e.g. "sm.es3"), under the folder unless it is already rooted.
        internal static string FileOf(string fileName)
        {
            return System.IO.Path.IsPathRooted(fileName) ? fileName : System.IO.Path.Combine(Path, fileName);
        }
    }
}
