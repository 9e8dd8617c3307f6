namespace LearningCenterApp.ViewModels
{
    /// <summary>
    /// The Home Page Content Enum
    /// </summary>
    public enum HomePageContentEnum
    {
        HomePage,
        ArticlePage,
        FeedbackPage,
    }
}
