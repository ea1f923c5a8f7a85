/*
 * Wraps application operations as requests to the bridge's single entry point. Each method builds
 * a RequestEntity whose Path names an operation such as "Project.OpenProject" and attaches any
 * argument as Data. It then calls Entry.Instance.CallApi synchronously and, where needed, turns
 * the response's Data into a typed result. Project and aspect-ratio queries check Code against
 * ResponseEntity.Success, while the boolean methods cast Data directly. The update methods
 * register progress, completion and error callbacks, and start, cancel, unregister or clear a
 * download.
 */
using MovieMaker.Bridge;
using MovieMaker.Bridge.Models;
using MovieMaker.Bridge.SingleFlow.Update;
using MovieMaker.DependencyInjection;
using MovieMaker.Models;
using MovieMaker.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace WelteTra
{

    internal static class ApiClient
    {
        public static void InitEnvironment()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "AppStart.InitRunEnvironment" });
        }

        public static void InitSystemResource()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "AppStart.StartResourceTask" });
        }

        public static UpdateResponseEntity CheckVersion()
        {
            Version localVersion = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);

            var responseEntity = Entry.Instance.CallApi(new RequestEntity { Path = "Update.CheckUpdate", Data = localVersion });

            // Gives null when the response is null or its Data is not an UpdateResponseEntity.
            return responseEntity?.Data as UpdateResponseEntity;
        }
        public static void StopAllCppProcess()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "AppStart.StopAllCppProcess" });
        }

        public static bool LoadingSystemData(Action<IServiceCollection> action)
        {
            // The unboxing cast needs the bridge to put a bool in Data; the action itself is
            // passed unchanged as the request data.
            return (bool)Entry.Instance.CallApi(new RequestEntity { Path = "AppStart.LoadingData", Data = action }).Data;
        }

        public static void AddUpdateVersionEvent(Action<int> updateProgressAction, Action<object, EventArgs> downloadCompleteAction, Action<Exception> downloadErrorAction)
        {
            // All three callbacks travel in one UpdateRequestEntity, so a single Register request
            // installs them together.
            var updateEntity = new UpdateRequestEntity
            {
                UpdateProgressAction = updateProgressAction,
                DownloadCompleteAction = downloadCompleteAction,
                DownloadErrorAction = downloadErrorAction

            };

            Entry.Instance.CallApi(new RequestEntity { Path = "Update.Register", Data = updateEntity });
        }

        public static void RemoveUpdateVersionEvent()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Update.Ungister" });
        }
        public static void StartUpdateVersion()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Update.StartDownload" });
        }

        public static void StopUpdateVersion()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Update.CancelDownload" });
        }

        public static void ClearUpdateVersion()
        {
             Entry.Instance.CallApi(new RequestEntity { Path = "Update.ClearUp" });
        }

        public static void DeleteProjectFile()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Project.DeleteProjectFile"});
        }

        public static bool CreateProject(AspectRatioModel ratioModel)
        {
           return (bool)Entry.Instance.CallApi(new RequestEntity { Path = "Project.CreateProject", Data = ratioModel }).Data;
        }

        /// <summary>
        /// The online materials of the opened project that are missing on this machine, or null
        /// when the project cannot be opened.
        /// </summary>
        public static List<MaterialModel> OpenProject(string projectFile, bool autoSave)
        {
            var responseEntity = Entry.Instance.CallApi(new RequestEntity { Path = "Project.OpenProject", Data = Tuple.Create(projectFile, autoSave) });
            // Any code other than Success gives null; on success, a Data of another type also
            // becomes null through the as-cast.
            return responseEntity.Code == ResponseEntity.Success ? responseEntity.Data as List<MaterialModel> : null;
        }

        public static bool SaveProject(string savePath)
        {
            return (bool)Entry.Instance.CallApi(new RequestEntity { Path = "Project.SaveProject", Data = savePath }).Data;
        }

        public static bool SaveProjectAs(string savePath)
        {
            return (bool)Entry.Instance.CallApi(new RequestEntity { Path = "Project.SaveProjectAs", Data = savePath }).Data;
        }

        public static IList<AspectRatioModel> GetAspectRatioModelList()
        {
            // Starts as an empty list, so a failed call returns no ratios rather than null; on
            // success the as-cast can still give null if Data is another type.
            var ratioList = new List<AspectRatioModel>();

            var responseEntity = Entry.Instance.CallApi(new RequestEntity { Path = "AspectRatio.GetAspectRatioModelList" });

            if (responseEntity.Code == ResponseEntity.Success)
            {
                ratioList =responseEntity.Data as List<AspectRatioModel>;
            }

            return ratioList;
        }

        public static AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            // Stays at the default ratio model whenever Code is not Success.
            AspectRatioModel ratioModel =AspectRatioModel.DefaultAspectRationModel;

            var responseEntity = Entry.Instance.CallApi(new RequestEntity { Path = "AspectRatio.GetAspectRatioModel", Data = ratioSize });

            if (responseEntity.Code == ResponseEntity.Success)
            {
                ratioModel = responseEntity.Data as AspectRatioModel;
            }

            return ratioModel;
        }

        public static void PauseMainPreview()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Preview.PauseMainPreview" });
        }

        public static void AutoSaveProject()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Project.AutoSaveProject" });
        }

        public static void DownloadLostOnlineResources(List<MaterialModel> lostOnlineMaterials, Action configDownloadCompletionHandle, Action<string, bool, int, int> downloadEventHandle, Action downloadQueueCompletion, CancellationToken Token = default)
        {
            // Bundles the materials, the three callbacks and the token into one request; Token
            // defaults to CancellationToken.None, so leaving it out means this download cannot be
            // cancelled through a token.
            Entry.Instance.CallApi(new RequestEntity { Path = "Material.DownloadLostOnlineResources", Data = new LostOnlineMaterialDownloadEntity
            {
                LostOnlineMaterials=lostOnlineMaterials,
                DownloadEventHandle= downloadEventHandle,
                DownloadQueueCompletionHandle = downloadQueueCompletion,
                ConfigDownloadCompletionHandle = configDownloadCompletionHandle,
                Token= Token
            } });
        }

    }
}
