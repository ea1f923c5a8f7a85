using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using MovieMaker.Models.JsonModels;
using Project = MovieMaker.Models.Model.ProjectManagementModel.ProjectManagementModel;

namespace MovieMaker.Models.Model.Templates
{
    /// <summary>
    /// The template editor: the project being made, its stages and slots, the clips the slots
    /// hold and the player strip.
    /// </summary>
    public class TemplateEditViewModel : ObservableObject
    {
        private ObservableCollection<StageViewModel> _Stages = new ObservableCollection<StageViewModel>();
        private PlayInfoViewModel _PlayInfoVM;

        public Project ProjectModel { get; set; }

        /// <summary>The composite clip of a photo album template.</summary>
        public AddMultClipContent AddMultContent { get; set; }

        public ObservableCollection<StageViewModel> Stages
        {
            get { return _Stages; }
            set { Set(ref _Stages, value); }
        }

        /// <summary>The clips the slots hold, in slot order.</summary>
        public ClipContentList ImportVideos { get; } = new ClipContentList();

        public PlayInfoViewModel PlayInfoVM
        {
            get { return _PlayInfoVM; }
            set { Set(ref _PlayInfoVM, value); }
        }
    }

    /// <summary>
    /// The clips of a template's slots.
    /// </summary>
    public class ClipContentList : List<AddClipContent>
    {
        /// <summary>
        /// Puts each clip's Start and End back in line with where it sits on the timeline after
        /// slots changed their media: a sub clip of a composite spans TrackIn..TrackOut; any other
        /// clip follows the one before it on its track and lasts Out - In frames
        /// (Start 0, Out - In 74 gives End 74, and the next clip starts at 75).
        /// </summary>
        public void SynchronousData()
        {
            var nextFrame = new Dictionary<string, int>();
            foreach (var clip in this)
            {
                var sub = clip as AddMultClipContent.SubClip;
                if (sub != null && !string.IsNullOrEmpty(sub.TrackIn) && !string.IsNullOrEmpty(sub.TrackOut))
                {
                    sub.Start = int.Parse(sub.TrackIn);
                    sub.End = int.Parse(sub.TrackOut);
                    continue;
                }
                string track = clip.TrackID ?? string.Empty;
                int start;
                nextFrame.TryGetValue(track, out start);
                clip.Start = start;
                clip.End = start + int.Parse(clip.Out) - int.Parse(clip.In);
                nextFrame[track] = clip.End + 1;
            }
        }
    }

    /// <summary>
    /// A stage (scene) of the template editor and its slots.
    /// </summary>
    public class StageViewModel
    {
        public StageViewModel()
        {
        }

        public StageViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<ClipViewModel> Clips { get; } = new List<ClipViewModel>();
    }
}
