/*
 * Resolves where content is loaded from: GetUri returns the subclass's local path when a file
 * exists there, and the subclass's remote path otherwise.
 */
namespace LearningCenterApp.ViewModels
{
    using System.IO;
    using System.Windows;
    using Torritix.Client.LearningCenter.UI.Common;
    using LearningCenterApp.Controller;

    /// <summary>
    ///     ContentModelBase
    /// </summary>
    public abstract class ContentModelBase : ViewModelBase
    {
        /// <summary>
        ///     Get local path
        /// </summary>
        /// <returns>return</returns>
        protected abstract string GetLocalPath();

        protected abstract string GetRemotePath();

        public virtual string GetUri()
        {
            string localPath = this.GetLocalPath();
            // A null, empty or missing local path makes File.Exists return false, so the remote
            // path is returned.
            if (File.Exists(localPath))
            {
                return localPath;
            }
            else
            {
                return this.GetRemotePath();
            }
        }
    }
}
