using System;

// ReSharper disable InconsistentNaming

internal static class SharedAssemblyInfo
{
    #region Versions
    public const String PluginVersion = Major + "." + Minor + "." + Revision;

    // file and plug in are the same. this will make sure all the time the 
    // LP plug in is loaded, it will always use the latest version. 
    public const String AssemblyVersion = Major + "." + Minor + "." + Revision + "." + Build;
    public const String AssemblyFileVersion = Major + "." + Minor + "." + Revision + "." + Build;

    // version numbers 
    private const String Major = "2";
    private const String Minor = "1";
    private const String Revision = "0";
    private const String Build = "0";
    #endregion
}
