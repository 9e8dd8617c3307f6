/*
 * Bit flags, so Title | Content (value 3) selects both scopes.
 */
using System;

namespace Torritix.Tribbles.Plugins.ContentManager.Capabilities
{
    [Flags]
    public enum ArticleSearchScope { Title = 0x1, Content = 0x2 };
}
