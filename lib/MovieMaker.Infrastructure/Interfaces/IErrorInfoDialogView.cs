using System;
using System.ComponentModel;
using MovieMaker.Infrastructure.Events;

namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// A dialog content that reports validation errors. The dialog enables Accept only while the
    /// reported Error is empty.
    /// </summary>
    public interface IErrorInfoDialogView
    {
        event Action<ErrorInfoChangedEventArgs> ErrorInfoChanged;

        /// <summary>
        /// Raises ErrorInfoChanged with the given error info.
        /// </summary>
        void RaiseErrorInfoChanged(IDataErrorInfo errorInfo);
    }
}
