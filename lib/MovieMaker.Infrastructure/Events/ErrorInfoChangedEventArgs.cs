using System;
using System.ComponentModel;

namespace MovieMaker.Infrastructure.Events
{
    /// <summary>
    /// Carries the IDataErrorInfo given at construction.
    /// </summary>
    public class ErrorInfoChangedEventArgs : EventArgs
    {
        public ErrorInfoChangedEventArgs(IDataErrorInfo errorInfo)
        {
            ErrorInfo = errorInfo;
        }

        public IDataErrorInfo ErrorInfo { get; }
    }
}
