using System.Reflection;
using System.Runtime.CompilerServices;
using Torritix.Tribbles.Plugins.ContentUpdate.Constants;

[assembly: AssemblyTitle(ContentUpdateConstants.PluginName)]
[assembly: AssemblyDescription(ContentUpdateConstants.PluginDescription)]
[assembly: AssemblyVersion(ContentUpdateConstants.AssemblyVersion)]
[assembly: AssemblyFileVersion(ContentUpdateConstants.AssemblyFileVersion)]
[assembly: InternalsVisibleTo("ContentUpdate.Tests")]
