using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Torritix.Client.LearningCenter.Model
{
    /// <summary>
    /// Tells articles with YouTube videos apart: a video cover names its video in the attribute
    /// videosrc, "Youtube:&lt;video id&gt;" for a YouTube video.
    /// </summary>
    public static class YouTubeVideoArticleUtil
    {
        public const string YoutubeIframeApiLink = "https://www.youtube.com/iframe_api";

        public static bool IsYoutubeVideoContained(List<HtmlElement> videoElements)
        {
            return videoElements.Any(element => (element.GetAttribute("videosrc") ?? string.Empty).Contains("Youtube:"));
        }
    }
}
