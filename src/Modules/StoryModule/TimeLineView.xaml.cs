using System.Windows;
using System.Windows.Controls;
using MovieMaker.Common.Base;
using MovieMaker.Models.JsonModels;
using MovieMaker.StoryTimeline.TimeLine;
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.Modules.MusicSetModule;
using WelteTra.Modules.TransitionSetModule;

namespace WelteTra.Modules.StoryModule
{
    /// <summary>
    /// The timeline region of the main window. It hosts the timeline control; files dropped on it
    /// are handed to the timeline by ShellViewDrop, at the drop point in its media panel. A
    /// selected transition opens its settings in the edit region; a double-clicked music clip
    /// opens its music settings.
    /// </summary>
    public partial class TimeLineView : UserControl
    {
        private TransitionSetView m_transitionView;

        internal readonly TimeLineControl timeLineControl;

        public TimeLineView()
        {
            InitializeComponent();
            ApplyTemplate();
            timeLineControl = (TimeLineControl)Template.FindName("timeLineControl", this);
            MessengerHelper.Register<ITimeLineItem>(this, TimeLineTokenType.SelectedChanged, item =>
            {
                if (item?.ContentData is AddTransitionContent transition)
                {
                    ShowTransitionSettings(transition);
                }
            });
            timeLineControl.ItemDoubleClick += (sender, item) =>
            {
                if (item.ContentData is AudioClipContent audio)
                {
                    ShowMusicSettings(audio);
                }
            };
        }

        /// <summary>
        /// The transition's settings replace any open ones; once loaded they are told the
        /// transition's duration and mode (DataContext_Step2).
        /// </summary>
        private void ShowTransitionSettings(AddTransitionContent transition)
        {
            if (m_transitionView != null)
            {
                Messenger.Default.Unregister(m_transitionView);
            }
            var view = new TransitionSetView(timeLineControl.Model.OptManager, transition);
            view.Loaded += (sender, e) => Messenger.Default.Send(transition, TimeLineTokenType.DataContext_Step2);
            m_transitionView = view;
            SingletonBase<AppContextManager>.Instance.NavService.LoadModuleView(view);
        }

        private void ShowMusicSettings(AudioClipContent audio)
        {
            var view = new MusicSetView(audio) { Owner = Application.Current.MainWindow };
            if (view.ShowDialog() == true)
            {
                timeLineControl.Model.ApplyMusicSettings(audio, view.Out, view.FadeIn, view.FadeOut, view.Volume);
            }
        }
    }
}
