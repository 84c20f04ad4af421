using System.Reflection;
using ValvaTia;

[assembly: AssemblyVersion(VersionNumber.MajorMinorPrefix + VersionInfo.AsmBuildDay + "." + VersionInfo.AsmBuildTime)]
[assembly: AssemblyFileVersion(VersionNumber.MajorMinorPrefix + VersionInfo.AsmBuildDay + "." + VersionInfo.AsmBuildTime)]
[assembly: AssemblyCompany(VersionInfo.AsmBuildCompany)]
