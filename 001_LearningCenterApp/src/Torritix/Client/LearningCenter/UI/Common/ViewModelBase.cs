using System;
using System.ComponentModel;

namespace Torritix.Client.LearningCenter.UI.Common
{
    /// <summary>
    /// Base of the view models: property change notification, and Dispose, which frees what a
    /// view model holds through FreeManagedResources.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            FreeManagedResources();
        }

        protected virtual void FreeManagedResources()
        {
        }
    }
}
