/*
 * Declares two internal lookup contracts: one exposes a root path and returns a category config
 * file for an OS and language; the other asynchronously returns start-guide content from four
 * identifying values.
 */
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Tribbles.Plugins.SystemInfo;
using System.Threading.Tasks;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    internal interface IContentRepository
    {
        string RootPath { get; }
        CategoryConfigFile GetConfigFile(string os, string language);
    }

    internal interface ITorritixFileRepository
    {
        Task<ContentSource> GetStartGuide(string lineOfBusiness, FormFactor formFactor, string keyPartOfFileName, string serviceTag);
    }
}
