/*
 * Builds one shared instance holding a table from request paths to handlers. CallApi looks up the
 * request's Path and hands the request's Data to the matching handler. Each handler casts that
 * Data to the payload type it expects with `as`, so a payload of another type reaches it as null.
 * Most handlers either run a service call through Done and answer Ok without data, or answer Ok
 * with the service's return value. A few check their payload or the open project first and answer
 * Fail. Exceptions thrown by services are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MovieMaker.Bll.Repostories;
using MovieMaker.Bll.Services;
using MovieMaker.Bridge.Models;
using MovieMaker.Bridge.SingleFlow.Update;
using MovieMaker.ElementsManager;
using MovieMaker.DependencyInjection;
using MovieMaker.Models.Model.RatioModel;

namespace MovieMaker.Bridge
{
    /// <summary>
    /// The program's one gateway to its back end: each request Path ("Area.Action") is routed to
    /// its handler. Calls come from the UI thread, pool threads and the autosave loop at once, so
    /// the route table is read-only after construction and every handler guards its own state.
    /// </summary>
    public sealed class Entry
    {
        /// <summary>
        /// isThreadSafe true: when several threads read Instance for the first time at once, only
        /// one Entry is constructed and all of them get it.
        /// </summary>
        private static readonly Lazy<Entry> _Instance = new Lazy<Entry>(() => new Entry(), true);

        /// <summary>
        /// Key: an "Area.Action" path. Value: a handler that takes the request's Data as an untyped
        /// object.
        /// </summary>
        private readonly Dictionary<string, Func<object, ResponseEntity>> _Routes;

        public static Entry Instance
        {
            get { return _Instance.Value; }
        }

        private Entry()
        {
            // Ordinal comparison is case-sensitive, so "project.SaveProject" finds no handler and
            // gets the unknown-path answer.
            _Routes = new Dictionary<string, Func<object, ResponseEntity>>(StringComparer.Ordinal)
            {
                ["AppStart.InitRunEnvironment"] = data => Done(() => AppStartService.InitRunEnvironment()),
                ["AppStart.StartResourceTask"] = data => Done(() => ElementsService.StartResourceTask()),
                ["AppStart.LoadingData"] = data => ResponseEntity.Ok(AppStartService.LoadingData(data as Action<IServiceCollection>)),
                ["AppStart.StopAllCppProcess"] = data => Done(() => AppStartService.StopAllCppProcess()),
                ["AppStart.CheckOnlineResult"] = data => ResponseEntity.Ok(UpdateServer.CheckOnlineResult()),

                ["Update.CheckUpdate"] = data => ResponseEntity.Ok(UpdateServer.CheckUpdate(data as Version)),
                ["Update.Register"] = data => Done(() => UpdateServer.Register(data as UpdateRequestEntity)),
                ["Update.Ungister"] = data => Done(() => UpdateServer.Unregister()),
                ["Update.StartDownload"] = data => Done(() => UpdateServer.StartDownload()),
                ["Update.CancelDownload"] = data => Done(() => UpdateServer.CancelDownload()),
                ["Update.ClearUp"] = data => Done(() => UpdateServer.ClearUp()),

                ["Project.DeleteProjectFile"] = data => Done(() => ProjectService.DeleteProjectFile()),
                ["Project.CreateProject"] = data => CreateProject(data as AspectRatioModel),
                ["Project.AutoSaveProject"] = data => Done(() => ProjectService.AutoSaveProject()),
                ["Project.OpenProject"] = data => OpenProject(data as Tuple<string, bool>),
                ["Project.SaveProject"] = data => SaveProject(data as string, false),
                ["Project.SaveProjectAs"] = data => SaveProject(data as string, true),
                ["ProjectManage.CheckTemplateProject"] = data => CheckTemplateProject(data as string),
                ["RecentProject.LoadRecentProject"] = data => ResponseEntity.Ok(RecentProjectRepository.LoadRecentProjects()),
                ["RecentProject.RemoveRecentProject"] = data => Done(() => RecentProjectRepository.Remove(data as string)),

                ["AspectRatio.GetAspectRatioModelList"] = data => ResponseEntity.Ok(AspectRatioService.GetAspectRatioModelList()),
                ["AspectRatio.GetAspectRatioModel"] = data => GetAspectRatioModel(data),

                ["Preview.PauseMainPreview"] = data => Done(() => AppStartService.PauseMainPreview()),
                ["Material.DownloadLostOnlineResources"] = data => Done(() => LostMaterialService.Download(data as LostOnlineMaterialDownloadEntity)),
                ["Register.IsRegister"] = data => ResponseEntity.Ok(LicenceServer.IsRegister()),
                ["Register.RegisterKey"] = data => ResponseEntity.Ok(LicenceServer.Register(data as string)),
            };
        }

        public ResponseEntity CallApi(RequestEntity request)
        {
            Func<object, ResponseEntity> handler;
            // A null request, a null Path and an unregistered path all take the same branch; the
            // short-circuit keeps request.Path from being read when request is null.
            if (request == null || request.Path == null || !_Routes.TryGetValue(request.Path, out handler))
            {
                // Code -1 (UnknownPath) tells a routing miss apart from a handler's Failure (0);
                // with a null request the message reads "unknown path []".
                return new ResponseEntity { Code = ResponseEntity.UnknownPath, Message = $"unknown path [{request?.Path}]" };
            }
            // Returns whatever the handler returns; an exception from the service it calls goes
            // straight to CallApi's caller.
            return handler(request.Data);
        }

        private static ResponseEntity Done(Action action)
        {
            // Runs synchronously; Ok is built only after the action returns, and its Data is null.
            action();
            return ResponseEntity.Ok();
        }

        private static ResponseEntity CreateProject(AspectRatioModel ratio)
        {
            if (ratio == null)
            {
                // Data is false rather than null, so a caller that reads Data as a bool still
                // finds one.
                return ResponseEntity.Fail("no aspect ratio given", false);
            }
            return ResponseEntity.Ok(ProjectService.CreateProject(ratio));
        }

        /// <summary>
        /// Data: the lost online materials of the opened project (empty when none are missing).
        /// </summary>
        private static ResponseEntity OpenProject(Tuple<string, bool> project)
        {
            // Item1 is the project file path; Item2 is passed through unchanged to
            // ProjectService.OpenProject. Checking first gives a "not found" message distinct from
            // the "cannot be opened" one below.
            if (!System.IO.File.Exists(project.Item1))
            {
                return ResponseEntity.Fail($"project file [{project.Item1}] not found");
            }
            var lostMaterials = ProjectService.OpenProject(project.Item1, project.Item2);
            // A null from the service means the open failed. An empty list is a success with
            // nothing lost.
            return lostMaterials == null ? ResponseEntity.Fail($"project file [{project.Item1}] cannot be opened") : ResponseEntity.Ok(lostMaterials);
        }

        private static ResponseEntity SaveProject(string savePath, bool asNew)
        {
            // Only requires an open project; savePath may be null and is passed on unchanged.
            // SaveProject and SaveProjectAs differ only in asNew.
            if (ProjectManagerImpl.Instance.CurrentProject == null)
            {
                return ResponseEntity.Fail("no project or path to save", false);
            }
            return ResponseEntity.Ok(ProjectService.SaveProject(savePath, asNew));
        }

        private static ResponseEntity CheckTemplateProject(string projectFile)
        {
            // A null or empty path fails the same way as a path whose file does not exist.
            if (string.IsNullOrEmpty(projectFile) || !System.IO.File.Exists(projectFile))
            {
                // The caller unboxes Data, so the error branch still answers with a bool.
                return ResponseEntity.Fail($"project file [{projectFile}] not found", false);
            }
            return ResponseEntity.Ok(ProjectService.CheckTemplateProject(projectFile));
        }

        private static ResponseEntity GetAspectRatioModel(object data)
        {
            // Size is a struct, so it cannot be cast with `as`; the `is` test also fails for null
            // data.
            if (!(data is Size))
            {
                return ResponseEntity.Fail("no size given");
            }
            var model = AspectRatioService.GetAspectRatioModel((Size)data);
            // Example: Size(1280, 720) gives 1.777…, which is within 0.01 of 1920/1080 and returns
            // the 16:9 model. A size no ratio matches answers Fail.
            return model == null ? ResponseEntity.Fail("no aspect ratio for this size") : ResponseEntity.Ok(model);
        }
    }
}
