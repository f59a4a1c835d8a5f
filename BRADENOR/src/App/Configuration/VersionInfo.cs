/*
 * Holds the build version string as a compile-time constant.
 */
namespace App.Configuration
{
    public class VersionInfo
    {
        public const string Version = "1.0.396-1389265";
    }
}
