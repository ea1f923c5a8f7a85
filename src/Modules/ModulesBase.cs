/*
 * Base view model for material lists. It fills Categories from materials loaded through the shared
 * loader and downloads element archives for selected items. A download extracts the archive into
 * the element cache, copies a Film's webm into the shared Templates resource folder, deletes the
 * archive and asks the loader to reload the material. Category and item lists are only changed
 * inside Dispatcher.Invoke. Download state lives on each MaterialModelProxy: IsDownloading is set
 * before a download starts, IsDownload records the outcome, and IsDownloading is cleared when the
 * download ends. The loader field must be set before ReloadElems runs or a download completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Configuration;
using MovieMaker.Bll.Interfaces;
using MovieMaker.Bll.Services;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MVVMLight.Messaging;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;

namespace WelteTra.Modules
{
    public abstract class ModulesBase : CustomerListBoxViewModelBase
    {
        /// <summary>
        /// Used by ReloadElems and by each finished download. DnldElement replaces it with the
        /// loader it is given.
        /// </summary>
        public IMaterialLoader loader = null;
        public void ReloadElems(IEnumerable<ClientElementFile> datas)
        {
            // 加载可用的element,数据来自本地
            var rs = loader.LoadMultipleMaterial(datas.ToList()).ToList();

            // When nothing loads, Categories is left untouched.
            if (rs.Count == 0) {
                return;
            }

            // Invoke runs the block on the UI thread and blocks the caller until it is done. Any
            // exception inside is logged at Debug level and not rethrown.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var proxysAll                                               = new List<MaterialModelProxy>();
                    // The "all" category is matched ignoring case and must already exist, because
                    // every newly added proxy is appended to it.
                    var all                                                     = Categories.FirstOrDefault(it => it.CategoryName.Equals("all", StringComparison.OrdinalIgnoreCase));
                    foreach (var group in rs.GroupBy(a => a.Category))
                    {
                        MaterialModelCategory category                          = null;
                        // Other categories are matched by exact, case-sensitive name. A missing
                        // one is created and appended to Categories.
                        var categoryitem                                        = Categories.FirstOrDefault(it => it.CategoryName == group.Key);
                        if (categoryitem != null)
                        {
                            category                                            = (MaterialModelCategory) categoryitem;
                        }
                        else
                        {
                            category                                            = new MaterialModelCategory();
                            category.CategoryName                               = group.Key;
                            Categories.Add(category);
                        }

                        foreach (var materialModel in group.OrderBy(b=>b.DisplayName))
                        {
                            var materialModelProxy                              = new MaterialModelProxy(materialModel);
                            // An item whose name already exists in the category, ignoring case, is
                            // skipped. For example, an incoming "fade" is not added beside an
                            // existing "Fade". Only proxies that were added go into proxysAll.
                            if (!category.ItemsInfo.Any(it => it.Name.Equals(materialModelProxy.Name, StringComparison.OrdinalIgnoreCase)))
                            {
                                category.ItemsInfo.Add(materialModelProxy);
                                proxysAll.Add(materialModelProxy);
                            }

                        }
                    }

                    // Only this call's new proxies are sorted by name, and they are appended after
                    // whatever "all" already holds, so "all" as a whole is not re-sorted.
                    proxysAll.Sort((a, b) => a.Name.CompareTo(b.Name));
                    proxysAll.ForEach(a =>
                    {
                        all.ItemsInfo.Add(a);
                    });

                    // Count is refreshed to match the new item total.
                    all.Count = all.ItemsInfo.Count;
                }
                catch (Exception x)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, x.Message, x);
                }
            });
        }

        /// <summary>
        /// Categories is only changed on the UI thread, and a failure is logged rather than thrown.
        /// </summary>
        public void AddCategory(MaterialModelCategory category)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try{
                    Categories.Add(category);
                }
                catch (Exception x)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, x.Message, x);
                }
            });
        }

        /// <summary>
        /// The click is recorded first. The built-in download address is replaced by the "utb_url"
        /// app setting when the exe configuration has that key, and an empty value aborts with an
        /// error log. Process.Start then opens the address.
        /// </summary>
        public override void DoYoutubeDownload(object obj)
        {
            SingletonBase<UserOperateDataService>.Instance.GeneralOperate("Download YouTube", "Download YouTube Clicked.", false);
            #region 是否填充下载地址
            var urlDownload                                                         = "https://downloads.example/";
            var configuration                                                       = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configuration != null && configuration.AppSettings.Settings.AllKeys.Contains("utb_url"))
            {
                urlDownload                                                         = configuration.AppSettings.Settings["utb_url"].Value;
            }

            if (string.IsNullOrEmpty(urlDownload))
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "YouTube download url is empty", null);
                return;
            }
            #endregion

            System.Diagnostics.Process.Start(urlDownload);
        }

        /// <summary>
        /// Only items in the selected category that are neither downloaded nor downloading are
        /// taken, and ToList snapshots them before the background work starts.
        /// </summary>
        public override void DoDownloadAll(object obj)
        {
            if (CurrentSelected == null)
            {
                return;
            }
            var toDnldItems                                                         = CurrentSelected.ItemsInfo.ToList().FindAll(it => !it.IsDownload && !it.IsDownloading);
            if(!toDnldItems.Any())
            {
                return;
            }

            AsyncDownloadAll(toDnldItems);
        }

        //下载全部
        private async void AsyncDownloadAll(List<IListBoxItemData> toDnldItems)
        {
            // The batching runs on a worker task, so Task.WaitAll blocks that worker and not the
            // calling thread.
            await Task.Factory.StartNew(() =>
            {
                var maxSameTask    = 3;
                var fullBatches    = toDnldItems.Count / maxSameTask;
                var remainderCount = toDnldItems.Count % maxSameTask;
                // Downloads in batches of up to 3, and each batch finishes before the next starts.
                // Example: 7 items gives fullBatches 2, remainder 1, loopCount 3, so batches of 3, 3
                // and 1.
                var loopCount      = remainderCount > 0 ? (fullBatches+1) : fullBatches;
                for (var i=0; i < loopCount; i++)
                {
                    // Only the last batch uses remainderCount. With 6 items the remainder is 0, so
                    // both batches take 3.
                    var innerLoopCount = remainderCount > 0
                                             ? (i == loopCount - 1 ? remainderCount : maxSameTask)
                                             : maxSameTask;
                    var tasks          = new Task[innerLoopCount];
                    for (var j =0; j < innerLoopCount;j++)
                    {
                        // Item index is batch times 3 plus the position in the batch. For example,
                        // batch 2, slot 0 is item 6.
                        var item       = toDnldItems[i*maxSameTask + j] as MaterialModelProxy;
                        // Checked again because a single download may have started after the
                        // snapshot. An item without element data is skipped, as DoDownload skips
                        // it. Skipped items count as already completed.
                        if (item.IsDownload || item.IsDownloading || item.RealData.ElementModel == null)
                        {
                            tasks[j] = Task.FromResult(true);
                        }
                        else
                        {
                            // Setting IsDownloading before the task starts makes later checks skip
                            // this item.
                            item.IsDownloading = true;
                            tasks[j]           = DnldFile(item);
                        }
                    }
                    // No exception reaches WaitAll from DnldFile, which catches errors and always
                    // returns true.
                    Task.WaitAll(tasks);
                }
            });
        }

        public override void DoDoubleClickDnld(object obj)
        {
            DoDownload(obj);
        }

        /// <summary>
        /// Only a MaterialModelProxy with element data is downloaded. Its IsDownloading is set
        /// before the download starts, and the loader currently held is passed on.
        /// </summary>
        public override void DoDownload(object obj)
        {
            if (obj == null || !(obj is MaterialModelProxy))
            {
                return;
            }
            var modelProxy = obj as MaterialModelProxy;
            if (modelProxy.RealData == null || modelProxy.RealData.ElementModel == null)
            {
                return;
            }

            modelProxy.IsDownloading = true;
            DnldElement(modelProxy, loader);
        }

        /// <summary>
        /// The given loader replaces the shared field before downloading, because DnldFile reloads
        /// the finished material through that field.
        /// </summary>
        public async void DnldElement(MaterialModelProxy modelProxy, IMaterialLoader materialLoader)
        {
            if (materialLoader == null)
                return;
            loader = materialLoader;

            await DnldFile(modelProxy);
        }

        /// <summary>
        /// Runs the download on a new task. The result is always true; success or failure is
        /// recorded on modelProxy.IsDownload.
        /// </summary>
        Task<bool> DnldFile(MaterialModelProxy modelProxy)
        {
            ClientElementFile clientElem = modelProxy.RealData.ElementModel;

            return Task.Factory.StartNew(() =>
            {
                bool succ = false;
                try
                {
                    var helper = new Helper();
                    // The archive is fetched from DownloadUrl to ElemStorePath, and the proxy is
                    // passed along with them.
                    succ                                                                  = helper.HttpDownload(clientElem.DownloadUrl, clientElem.ElemStorePath, modelProxy);
                    if (succ && File.Exists(clientElem.ElemStorePath))
                    {
                        #region 解压下载的元素

                        // For example, RelativePath "Transitions\Fade" extracts under
                        // CachePath\ElementsDirectory\Transitions\Fade.
                        string extractPath = Path.Combine(Path.Combine(PathUtils.CachePath, "ElementsDirectory"), clientElem.RelativePath);
                        CompressUtl.DeCompressDirectory(clientElem.ElemStorePath, extractPath);

                        //如果DataType是Film,把webm文件从这个地方复制到Templates下对应类型的Resource目录下去
                        if (modelProxy.DataType == MaterialType.Film)
                        {
                            // CreateDirectory returns the existing Resource folder when there is
                            // one, so GetFiles always has a folder to search for exactly
                            // Title.webm. For example, Title "Rain" copies Resource\Rain.webm to
                            // ElementsDirectory\Templates\Film\Resource\Rain.webm and overwrites
                            // any existing copy.
                            var dir      = Directory.CreateDirectory(extractPath + "\\Resource");
                            var files    = dir.GetFiles(clientElem.Title + ".webm");
                            if (files.Length > 0)
                            {
                                var destDir = string.Format("{0}\\Templates\\{1}\\Resource",
                                    Path.Combine(PathUtils.CachePath, "ElementsDirectory"), modelProxy.DataType.ToString());
                                if (!Directory.Exists(destDir))
                                {
                                    Directory.CreateDirectory(destDir);
                                }

                                var destFilePath = string.Format("{0}\\Templates\\{1}\\Resource\\{2}.webm",
                                    Path.Combine(PathUtils.CachePath, "ElementsDirectory"), modelProxy.DataType.ToString(),
                                    clientElem.Title);
                                File.Copy(files[0].FullName, destFilePath, true);
                            }
                        }

                        // The archive is deleted once its contents have been extracted.
                        if (File.Exists(clientElem.ElemStorePath))
                        {
                            File.Delete(clientElem.ElemStorePath);
                        }

                        #endregion

                        // After extraction the element is marked downloaded and a FileLoaded
                        // message is sent with an empty payload. The material is reloaded from
                        // extractPath, and the proxy shows as present with progress at 100.
                        clientElem.IsDownloaded                                            = true;
                        Messenger.Default.Send("", MessageTokenType.FileLoaded);
                        loader.ReLoadSingleMaterial(modelProxy.RealData, extractPath);
                        modelProxy.IsExist                                                 = true;
                        modelProxy.IsDownload                                              = true;
                        modelProxy.DnldProgress                                            = 100;
                    }
                    else
                    {
                        // A failed download leaves IsDownload false, so the item is offered again
                        // by DoDownloadAll.
                        modelProxy.IsDownload                                              = false;
                    }
                }
                catch (Exception e)
                {

                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Fatal, e.Message, null);
                    modelProxy.IsDownload                                                  = false;
                }
                finally
                {
                    // IsDownloading is cleared on every path, including exceptions.
                    modelProxy.IsDownloading                                               = false;
                }

                return true;
            });
        }
    }
}
