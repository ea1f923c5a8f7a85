using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Common.Base;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;

namespace WelteTra.Modules.ResourceModule.MyFiles.ViewModels
{
    /// <summary>
    /// Replaces the background music of the template being edited: the first audio clip of the
    /// project is pointed at the chosen file and played over the whole template.
    /// </summary>
    public class ReplaceMusicVM : ViewModelBase
    {
        private readonly List<ProjectManagementModel.OperationLog> _logs;
        private readonly int _totalProgress;
        private string _musicPath;

        public ReplaceMusicVM(List<ProjectManagementModel.OperationLog> logs, int totalProgress)
        {
            _logs = logs;
            _totalProgress = totalProgress;
            BrowseCommand = new CommandBase(DoBrowse);
        }

        /// <summary>The music file chosen by the user.</summary>
        public string MusicPath
        {
            get { return _musicPath; }
            set { SetProperty(ref _musicPath, value); }
        }

        public ICommand BrowseCommand { get; private set; }

        private void DoBrowse(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Audio|*.mp3;*.wav;*.wma;*.aac;*.m4a;*.flac;*.ogg"
            };
            if (dialog.ShowDialog() == true)
            {
                MusicPath = dialog.FileName;
            }
        }

        /// <summary>
        /// Sends the replacement to the template engine. False when no file is chosen, the
        /// template has no audio clip, or the engine refuses.
        /// </summary>
        public bool Apply()
        {
            var audio = _logs.FirstOrDefault()?._Audios.FirstOrDefault();
            if (string.IsNullOrEmpty(MusicPath) || audio == null)
            {
                return false;
            }
            audio.ClipData.Resource = MusicPath;
            AlertClip clip = audio.ClipData.ToAlterClip("0", (_totalProgress - 1).ToString(), audio.ClipData.Index);
            string command = CommandBuilder.BuildMultActionCommand(new List<IAction> { new JsonActionBase(MovieCommand.ALERT, clip) });
            return MovieMakerClient.TemplateContext.SendCommand(command);
        }
    }
}
