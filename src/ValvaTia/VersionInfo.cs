using System.Diagnostics;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace ValvaTia
{
    /// <summary>
    /// This is an old DLL that was used for assembly versioning.  It no longer provides a lot of information.
    /// </summary>
    [ExcludeFromCodeCoverage]
    class VersionInfo
    {
        /// <summary>
        /// The length limits in these comments must be kept when the values change.
        /// </summary>
        public const string AsmBuildDay = "17237";              // This string must be exactly 5 characters long
        public const string AsmBuildTime = "514";               // This string must be exactly 3 characters long
        public const string AsmBuildCompany = "SELDAVIK";            // This string may be any length
        public const string AsmBuildYear = "2017";              // This string must be exactly 4 characters long
        public const string AsmTfsBuildNumber = "Perception_17237.101";

        /// <summary>
        /// True only when the entry assembly's file version is flagged neither private, pre-release
        /// nor special build. Assembly.GetEntryAssembly returns null when called from unmanaged
        /// code, which throws here.
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                if (!info.IsPrivateBuild && !info.IsPreRelease && !info.IsSpecialBuild)
                    return true;
                return false;
            }
        }
    }
}
