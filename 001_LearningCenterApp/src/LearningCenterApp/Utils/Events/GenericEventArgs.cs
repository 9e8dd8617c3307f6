using System;

namespace LearningCenterApp.Utils.Events
{
    /// <summary>
    /// Event data that carries one value.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
