using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using MovieMaker.Common.Utls;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ResourceUpdateModels;
using Newtonsoft.Json;
using Project = MovieMaker.Models.Model.ProjectManagementModel.ProjectManagementModel;

namespace MovieMaker.Models.Model.Templates
{
    /// <summary>
    /// A movie template of the template browser: its files and its download state.
    /// </summary>
    public class TemplateModel : ObservableObject, IDownloadProgress
    {
        private bool _IsDownload;
        private bool _IsDownloading;
        private bool _Enable;
        private int _DnldProgress;
        private List<StageModel> _Stages;

        public string Name { get; set; }

        /// <summary>The preview page or video.</summary>
        public string URL { get; set; }

        /// <summary>Name of the catalog the template is listed under.</summary>
        public string TpCatelog { get; set; }

        /// <summary>The template's project model (JSON).</summary>
        public string ProjectFile { get; set; }

        /// <summary>The engine's project of the template.</summary>
        public string CppProjectFile { get; set; }

        /// <summary>The engine's bin file of the template.</summary>
        public string BinFile { get; set; }

        public string BgMusic { get; set; }

        /// <summary>True for a template of the online configuration that the application does not ship.</summary>
        public bool IsNewTp { get; set; }

        /// <summary>The element to download for an online template.</summary>
        public ElementFile ElementModel { get; set; }

        public bool IsDownload
        {
            get { return _IsDownload; }
            set { Set(ref _IsDownload, value); }
        }

        public bool IsDownloading
        {
            get { return _IsDownloading; }
            set { Set(ref _IsDownloading, value); }
        }

        public bool Enable
        {
            get { return _Enable; }
            set { Set(ref _Enable, value); }
        }

        /// <summary>Download progress, 0..100.</summary>
        public int DnldProgress
        {
            get { return _DnldProgress; }
            set { Set(ref _DnldProgress, value); }
        }

        /// <summary>The template's stages, read from its project file the first time they are asked for.</summary>
        public List<StageModel> Stages
        {
            get
            {
                if (_Stages == null)
                {
                    RefreshStage();
                }
                return _Stages;
            }
        }

        /// <summary>
        /// Reads the stages again from the project file: one stage whose slots are the clips of
        /// the first operation log (the sub clips on Track0 when that is a composite), each slot
        /// replaceable, its filler the clip's thumbnail (a relative one taken from the template's
        /// folder) and its time the clip length at 25 fps ("mm:ss"). No stage without a readable
        /// project file.
        /// </summary>
        public void RefreshStage()
        {
            _Stages = new List<StageModel>();
            if (string.IsNullOrEmpty(ProjectFile) || !File.Exists(ProjectFile))
            {
                return;
            }
            var project = JsonConvert.DeserializeObject<Project>(File.ReadAllText(ProjectFile));
            var videos = project?._OperationLogs.FirstOrDefault()?._videos;
            if (videos == null || videos.Count == 0)
            {
                return;
            }
            var multi = videos[0] as AddMultClipContent;
            IEnumerable<AddClipContent> clips = multi != null
                ? multi.SubClips.Where(s => s.TrackID == "Track0")
                : videos;
            var stage = new StageModel { Name = " Scenario 1" };
            foreach (var clip in clips)
            {
                int seconds = (int.Parse(clip.Out) - int.Parse(clip.In)) / 25;
                stage.Clips.Add(new ClipNode
                {
                    CanReplace = true,
                    ID = clip.ID,
                    Index = stage.Clips.Count,
                    NullFile = clip.RawModel?.ThumImagePath == null ? null : Path.Combine(Path.GetDirectoryName(ProjectFile), clip.RawModel.ThumImagePath),
                    Time = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60)
                });
            }
            _Stages.Add(stage);
        }
    }
}
