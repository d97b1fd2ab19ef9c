using System;
using System.IO;

namespace sytevik.Tests
{
    /// <summary>
    /// Keeps everything the program writes under LocalApplicationData out of the user's own
    /// ~/.local/share: under Mono that folder follows XDG_DATA_HOME, read at each call.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly Lazy<string> _dataHome = new Lazy<string>(CreateDataHome);

        /// <summary>
        /// Past the program's hard expiry date every start is refused, so the jobs behind it can't run.
        /// </summary>
        public static readonly bool PastExpiryDate = DateTime.Now.Date > new DateTime(2026, 12, 15);

        /// <summary>
        /// Creates one fresh temp folder per process, points XDG_DATA_HOME at it and returns it. The
        /// folder is removed when the process exits.
        /// </summary>
        public static string DataHome()
        {
            return _dataHome.Value;
        }

        private static string CreateDataHome()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sytevik-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            EventHandler remove = (sender, e) =>
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            };
            // xunit may run the tests in their own AppDomain, which unloads before the process ends.
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            return folder;
        }
    }
}
