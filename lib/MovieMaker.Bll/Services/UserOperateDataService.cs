using System.Collections.Generic;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Records what the user does (imports, exports, template use, saves) as usage telemetry,
    /// through the upload server. When the app collects commands (PathUtils.IsCollectCmds) the
    /// operations of the current project are also kept as a list, reset with each new project.
    /// </summary>
    public class UserOperateDataService : SingletonBase<UserOperateDataService>, IUserOperateData
    {
        private readonly object _Lock = new object();
        private readonly List<string> _Commands = new List<string>();

        private UserOperateDataService()
        {
        }

        public void GeneralOperate(string operation, string description, bool flag = true)
        {
            Record("general", $"{operation}|{description}|{flag}");
        }

        public void SourceMateriaOperate(OperateCommand command, string displayName, string fileFormat, string fileSize, string resolution, int fpsLength, string description, MaterialModel material)
        {
            Record("material", $"{command}|{description}|{displayName}|{fileFormat}|{fileSize}|{resolution}|{fpsLength}|{material?.Category}");
        }

        public void MeterialOperate(UserOperateLogType type, string name, OperateCommand command, string description)
        {
            Record("element", $"{type}|{name}|{command}|{description}");
        }

        public void ClearCommandList()
        {
            lock (_Lock)
            {
                _Commands.Clear();
            }
        }

        /// <summary>Hands the crash packages made by DMPService.Compress to the upload server.</summary>
        public void UploadCrashFile()
        {
            UploadServer.UploadCrashFiles();
        }

        private void Record(string channel, string message)
        {
            if (PathUtils.IsCollectCmds)
            {
                lock (_Lock)
                {
                    _Commands.Add(message);
                }
            }
            UploadServer.Record(channel, message);
        }
    }
}
