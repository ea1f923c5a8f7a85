using System.ComponentModel;

namespace MovieMaker.Common.Model
{
    /// <summary>A bindable progress value (a frame number or a percentage).</summary>
    public class ProgressModel : INotifyPropertyChanged
    {
        private int m_progressValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ProgressValue
        {
            get { return m_progressValue; }
            set
            {
                // Setting the same value raises no event, which avoids needless binding updates.
                // The event is raised on the setter's thread.
                if (m_progressValue != value)
                {
                    m_progressValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressValue)));
                }
            }
        }
    }
}
