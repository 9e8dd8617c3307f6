using System.Reflection;

[assembly: AssemblyCompany("Torritix Inc.")]
[assembly: AssemblyProduct("Torritix Mobile Security Agent Apollo")]
[assembly: AssemblyCopyright("Copyright (c) 2017 Torritix, Inc. All Rights Reserved.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyCulture("")]

// Version information for an assembly consists of the following four values:
//
// Major Version
// Minor Version 
// Build Number
// Revision
//

internal static class SharedAssemblyInfo
{
    private const string Major = "1";
    private const string Minor = "3";
    private const string Revision = "1";
    private const string Build = "5";

    public const string PluginVersion = Major + "." + Minor + "." + Revision;
    public const string AssemblyVersion = PluginVersion + "." + "0";
    public const string AssemblyFileVersion = PluginVersion + "." + Build;
}
