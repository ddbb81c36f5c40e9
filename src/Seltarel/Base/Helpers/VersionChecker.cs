using System.Reflection;

namespace Seltarel.Base.Helpers
{
    public static class VersionChecker
    {
        /// <summary>
        /// The version of the app's assembly.
        /// </summary>
        public static string CurrentVersion => typeof(VersionChecker).GetTypeInfo().Assembly.GetName().Version.ToString();
    }
}
