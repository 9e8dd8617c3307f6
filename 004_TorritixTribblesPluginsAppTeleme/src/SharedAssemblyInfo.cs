using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using System.Security;

[assembly: AssemblyTitle("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Torritix")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]

/// <summary>
/// PluginVersion must be in the form of major.minor.revision
/// </summary>
internal static class SharedAssemblyInfo
{
	#region Private Vars

	private const string Major = "2";
	private const string Minor = "1";
	private const string Revision = "1";
	private const string Build = "0";

	#endregion Private Vars

	#region Public Vars

	public const string PluginVersion = Major + "." + Minor + "." + Revision;
	public const string AssemblyVersion = Major + "." + Minor + "." + Revision + "." + Build;

	public const String AssemblyFileVersion = Major + "." + Minor + "." + Revision + "." + Build;

	#endregion Public Vars
}
