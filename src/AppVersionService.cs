/*
 * Reads the executing assembly's version and returns its text form, falling back to "unknown" when
 * no version is set or reading it throws.
 */
using System;
using System.Reflection;

namespace sytevik
{
    internal static class AppVersionService
    {
        public static string GetVersionString()
        {
            try
            {
                Version? version = Assembly.GetExecutingAssembly().GetName().Version;

                if (version is null)
                    return "unknown";

                return version.ToString();
            }
            catch
            {
                return "unknown";
            }
        }
    }
}
