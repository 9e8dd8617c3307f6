/*
 * Contract for turning a source string into another, parsed string.
 */
namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    public interface IParameterParser
    {
        string Parse(string source);
    }
}
