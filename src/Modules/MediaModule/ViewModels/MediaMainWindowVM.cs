/*
 * Backs a media library panel whose four categories (My Album, Videos, Music, Pictures) each show
 * a list of tiles, with an import tile at index 0. LoadData builds the categories. It fills My
 * Album, and each item's own category, from the media service cache, and fills Music from template
 * music. The other handlers work on these Categories and on CurrentSelected. Clicks change
 * selection flags, while drags and the add command send the selected models out through the
 * Messenger and then clear the selection. Imports and deletes change the lists and then send
 * SaveMediaData_Token, which this view model receives itself to rewrite the My Album cache.
 */
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using WelteTra.Components.LoadingWait;
using MovieMaker.Bll.Interfaces;
using MovieMaker.Bll.Services;
using MovieMaker.Models.Model;
using MVVMLight.Messaging;
using MovieMaker.ElementsManager;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.Infrastructure.Enums;
using WelteTra.DialogViews;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.LogFactory.ITF;

namespace WelteTra.Modules.MediaModule.ViewModels
{
    public class MediaMainWindowVM : ModulesBase
    {
        #region 全局变量
        /// <summary>
        /// Media cache service: LoadData and OnResetWindowLayout read the saved album from it, and
        /// OnSaveMediaData clears it and writes the album back.
        /// </summary>
        private IMediaService m_mediaService;
        /// <summary>
        /// Used here only to log a model whose category matches no list.
        /// </summary>
        private readonly ILog m_loger;
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MediaMainWindowVM(ILog loger)
        {
            m_loger = loger;
            m_mediaService = new MediaService();
            loader = new MusicLoader();

            #region 绑定按钮命令
            // Delete is enabled only while the current category has a selected item that is
            // neither the import tile nor a system item.
            CmdDelete = new CommandBase(DoDelete, CanDelete);
            // The import tile has IsDownload set, so it never enables download-all.
            CmdDnldAll = new CommandBase(DoDnldAll, CanDownloadAll);
            #endregion

            #region 消息传递绑定
            // SaveMediaData_Token is also sent by this view model after imports and deletes, so
            // this registration turns those changes into a cache write.
            Messenger.Default.Register<string>(this, EnumType.MessageTokenType.SaveMediaData_Token, OnSaveMediaData);
            //拖动完成后将数据返回给ViewModel
            Messenger.Default.Register<List<string>>(this, EnumType.MessageTokenType.Media_Token_MouseMove_Complete, DoMediaSuccess);
            //删除数据成功
            Messenger.Default.Register<List<string>>(this, EnumType.MessageTokenType.Media_Token_Deleted, DoMediaDelete);
            //最少化后如果选择了菜单栏导入素材1
            Messenger.Default.Register<string>(this, EnumType.MessageTokenType.ImportFromPC, OnImportSource);
            //恢复默认
            Messenger.Default.Register<string>(this, EnumType.MessageTokenType.MenuResetWindowLayout_Token, OnResetWindowLayout);
            //拖放到媒体库或时间线的文件
            Messenger.Default.Register<Tuple<List<string>, Action<List<MaterialModel>>>>(this, EnumType.MessageTokenType.ImportMaterial, OnImportMaterial);
            #endregion
        }
        #endregion
        #region 命令
        public ICommand CmdDelete { get; private set; }

        public ICommand CmdDnldAll { get; private set; }
        #endregion

        #region 消息响应方法

        /// <summary>
        /// 拖动完成后清空选中状态，消息来之PreViewVM
        /// </summary>
        /// <param name="ids"></param>
        private void DoMediaSuccess(List<string> ids)
        {
            if (ids == null) return;
            //查找在当前类别所有的集合内是否存在这个ID的数据，如果有，则为其清空状态

            #region 清空选中状态
            HashSet<string> pendingIds = new HashSet<string>(ids);

            // Only the current category is scanned here; each matched item is marked as added and
            // deselected.
            foreach (var m in CurrentSelected.ItemsInfo)
            {
                // Removing each found ID lets the loop stop early: with ids a and b and items a,
                // b, c, the set is empty after b and c is never visited. Duplicate IDs collapse in
                // the set.
                if (pendingIds.Count == 0) break;
                if (pendingIds.Contains(m.ID))
                {
                    // Flags are written only when they differ from the target value.
                    if (!m.IsAdded)
                        m.IsAdded = true;
                    if (m.IsSelected)
                        m.IsSelected = false;
                    pendingIds.Remove(m.ID);
                }
            }
            #endregion
        }

        /// <summary>
        /// PrevieVM中的素材被删除,需要删除快捷操作栏中的状态 消息来之PreViewVM
        /// </summary>
        /// <param name="ids"></param>
        private void DoMediaDelete(List<string> ids)
        {
            if (ids == null || ids.Count == 0) return;
            //查找在当前类别所有的集合内是否存在这个ID的数据，如果有，则为其清空状态
            HashSet<string> pendingIds = new HashSet<string>(ids);

            // Every category is scanned, not only the current one. An item added through
            // AddMaterialModel or AddMaterialModelFromCache is the same proxy object in My Album
            // and in its own category, so once its ID is found and removed from the set, the
            // second entry is skipped but already carries the cleared flag. The inner break leaves
            // only the inner loop; once the set is empty, each remaining category stops at its
            // first item.
            foreach (var c in this.Categories)
            {
                foreach (var m in c.ItemsInfo)
                {
                    if (pendingIds.Count == 0) break;
                    if (pendingIds.Contains(m.ID))
                    {
                        if (m.IsAdded)
                            m.IsAdded = false;
                        pendingIds.Remove(m.ID);
                    }
                }
            }
        }
        #endregion

        #region 删除选中项
        /// <summary>
        /// 删除选中项
        /// </summary>
        /// <param name="category"></param>
        private void DeleteSelectedItem(ICategory category)
        {
            // Removes, in place, each selected item that is neither the import tile nor a system
            // item. After RemoveAt the next item shifts into slot i, so i is stepped back to test
            // it: with [tile, A, B] both selected, A goes at i = 1, B moves to 1, i drops to 0 and
            // the next pass tests B at 1.
            for (int i = 0; i < category.ItemsInfo.Count; i++)
            {
                var m = category.ItemsInfo[i];
                if (!m.IsSelected || m.IsImport || m.IsSystem) continue;
                category.ItemsInfo.RemoveAt(i);
                i--;
            }
        }
        /// <summary>
        /// Sends the selected models, oldest selection first, with Media_Token_Add. GetDTOData
        /// clears their selection and returns null when nothing is selected, and then nothing is
        /// sent.
        /// </summary>
        public override void DoCmdAdd(object obj)
        {
            base.DoCmdAdd(obj);
            List<MaterialModel> DTOs = GetDTOData();
            if (DTOs == null) return;
            Messenger.Default.Send(DTOs, EnumType.MessageTokenType.Media_Token_Add);
        }

        /// <summary>
        /// Names come from the selected deletable items in the current view. My Album is always
        /// added because items added by this view model sit in the album as well as in their own
        /// category, and the shared proxies carry the same selection. A name can appear more than
        /// once; a later pass finds those items already gone.
        /// </summary>
        public override void DoDelete(object obj)
        {
            //发删除档案系统通知
            var categoryNames = CurrentSelected.ItemsInfo.Where(n => n.IsSelected && !n.IsSystem && !n.IsImport).Select(n => n.CategoryName).ToList();

            categoryNames.Add(MediaType.My_Album);
            foreach (var cName in categoryNames)
            {
                var icategory = Categories.FirstOrDefault(a => a.CategoryName.Equals(cName, StringComparison.OrdinalIgnoreCase));
                if (icategory != null && icategory?.Count != 0)
                {
                    DeleteSelectedItem(icategory);
                    // Count is set to -1 after each change to a category's list, as the add
                    // methods also do.
                    icategory.Count = -1;
                }
            }

            //刷新档案系统
            Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.SaveMediaData_Token);
            GC.Collect();
        }

        private void DoDnldAll(object obj)
        {
            // Passes straight through to the inherited download-all handling.
            DoDownloadAll(obj);
        }
        #endregion

        public override void DoSelectAll(object obj)
        {
            // Selects within the category shown only.
            CurrentSelected.SelectedAll();
        }

       

        #region 菜单点击响应
        /// <summary>
        /// 鼠标拖动响应
        /// </summary>
        /// <param name="obj"></param>
        public override void DoMouseMove(object obj)
        {
            // A drag starts only without Ctrl or Shift, which are left to the click handler's
            // range and toggle selection. The item under the mouse is selected first, so dragging
            // an unselected item still carries it along with any earlier selection. GetDTOData
            // then clears the selection once the models are collected.
            if (obj == null) return;
            bool ctrlHeld = (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None;
            bool shiftHeld = (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None;
            if (!ctrlHeld && !shiftHeld)
            {
                //拖动
                var item = obj as MaterialModelProxy;
                if (item != null && !item.IsSelected)
                    item.IsSelected = true;
                List<MaterialModel> DTOs = GetDTOData();
                if (DTOs == null) return;
                Messenger.Default.Send(DTOs, MediaMsgTokenType.Media_Token_MouseMove);
            }
        }

        //导入
        public override void DoImport(object obj)
        {
            // A null result from the file picker means there is nothing to import.
            var files = FileOpration.GetFiles(true);
            if (files == null)
                return;
            ImportFiles(files, null);
        }

        /// <summary>
        /// Imports the files behind the progress window; the unreadable ones are listed in one
        /// message afterwards. The callback, if any, gets the models of the files (new or already
        /// in the library) in the files' order.
        /// </summary>
        private void ImportFiles(List<string> files, Action<List<MaterialModel>> callback)
        {
            // The list is reversed in place, so the caller's list is left reversed. Each model is
            // then inserted at the front of imported, and AddMaterialModel inserts at index 1.
            // Together these restore the original order: files a, b, c are walked as c, b, a,
            // imported grows to [c], [b, c], [a, b, c], and the album reads tile, a, b, c.
            files.Reverse();
            var window = new LoadRawData();
            try
            {
                // The window gets the file count; ReportProgress below passes each newly imported
                // file's index in the reversed list.
                window.SetMaxnum(files.Count);
                // Both collections are filled inside the worker handler and read here after
                // ShowDialog returns.
                StringBuilder errorFiles = new StringBuilder();
                List<MaterialModel> imported = new List<MaterialModel>();
                window.DoWork(new DoWorkEventHandler((ss, ee) =>
                {
                    ThumbManager thumbManager = new ThumbManager();
                    // The handler gets a BackgroundWorker as its sender, which supplies the cancel
                    // flag and the progress reports.
                    BackgroundWorker bWorker = ss as BackgroundWorker;
                    var myAlbumCategory = Categories.FirstOrDefault(a => a.CategoryName.Equals(MediaType.My_Album, StringComparison.OrdinalIgnoreCase));

                    for (int i = 0; i < files.Count; i++)
                    {
                        // On cancel, the remaining files are neither imported nor listed as
                        // errors, and the callback still receives the models gathered so far.
                        if (bWorker.CancellationPending) break;
                        // A file counts as known when a My Album item has exactly the same source
                        // path; the string comparison is ordinal and case-sensitive.
                        var known = myAlbumCategory.ItemsInfo.FirstOrDefault(a => (a as MaterialModelProxy).RealData.SourceFileAddress == files[i]) as MaterialModelProxy;
                        bool isAdded = known != null;
                        if (isAdded)
                        {
                            // A file already in the library still goes where it was dropped.
                            imported.Insert(0, known.RealData);
                        }
                        if (!isAdded)
                        {
                            MaterialModel modelItem = FileOpration.GetModelByFileImport(files[i], thumbManager, 0);
                            // A null model marks the file as unreadable: it goes to the error list
                            // and gets no progress report.
                            if (modelItem == null)
                            {
                                errorFiles.AppendLine(files[i]);
                                continue;
                            }
                            bWorker.ReportProgress(i, modelItem.FileName);
                            // The lists are changed on the UI thread. Invoke waits for the action,
                            // so imported is never written from two threads at once, even though
                            // known files are inserted on the worker thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                AddMaterialModel(modelItem, myAlbumCategory);
                                imported.Insert(0, modelItem);
                            }));
                            //刷新档案系统
                            Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.SaveMediaData_Token);

                            // Usage is recorded only for newly imported files, with the size as
                            // text and the frame size as width*height.
                            SingletonBase<UserOperateDataService>.Instance.SourceMateriaOperate(OperateCommand.Import,
                                modelItem.DisplayName,
                                modelItem.FileFormat,
                                modelItem.FileSize.ToString(),
                                modelItem.Width + "*" + modelItem.Height,
                                modelItem.FpsLength,
                                "Import source material:", modelItem);
                        }
                    }
                    GC.Collect();

                }));

                // Blocks here while the worker runs; the message and the callback below come after
                // it.
                window.ShowDialog();

                if (errorFiles.Length > 0)
                {
                    // Each unreadable path stands on its own line, as AppendLine wrote it.
                    string message = $"The following file cannot be imported.{Environment.NewLine}Maybe because that" +
                        $" the file is broken, format is not supported or effective information of the file cannot be get, etc.{Environment.NewLine}{string.Join(Environment.NewLine, errorFiles)}";
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions
                        {
                            Buttons = ButtonType.OK,
                            DialogMessage = message
                        });
                    }));
                }
                // Called even when nothing was imported, with an empty list.
                callback?.Invoke(imported);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The progress window is closed on both normal return and exception.
                window.Close();
            }
        }

        /// <summary>
        /// Releasing the left button does nothing in this panel.
        /// </summary>
        public override void DoCmdPreviewMouseLeftButtonUp(object obj)
        {

        }

        /// <summary>
        /// 鼠标左键单击右侧listbox，响应事件支持click、pressCtr+click,pressShift+click
        /// </summary>
        /// <param name="obj">IListBoxItemData</param>
        public override void DoCmdPreviewMouseLeftButtonDown(object obj)
        {
            var item = obj as IListBoxItemData;
            // Clicking the import tile opens the file import instead of selecting the tile. Its
            // flags are reset so it never counts as selected.
            if (item != null && item.IsImport)
            {
                item.IsSelected = false;
                item.LastTimeSelectionStatus = false;
                // DoImport ignores its argument.
                DoImport(item);
                return;
            }
            if (item != null)
            {
                //当shift按下时
                #region Shift
                if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
                {
                    // The range anchor is the last-clicked item with the latest LastClickTime, or
                    // index 0 when there is none. Shift-click does not mark the clicked item as
                    // last clicked, so repeated Shift-clicks keep the same anchor.
                    var lst = CurrentSelected.ItemsInfo.Where(n => n.IsLastClickItem).OrderBy(n => n.LastClickTime);
                    int lastIndex = 0;
                    if (lst != null && lst.Count() != 0)
                    {
                        var thisItem = lst.LastOrDefault();
                        System.Console.WriteLine($"{thisItem.Name}:{thisItem.IsLastClickItem.ToString()}---{thisItem.SelectedTime}");
                        lastIndex = CurrentSelected.ItemsInfo.IndexOf(thisItem);
                    }
                    var thisIndex = CurrentSelected.ItemsInfo.IndexOf(item);
                    int fromIndex = lastIndex;
                    int toIndex = thisIndex;
                    // The ends are swapped so the range runs low to high: anchor 4 and click 1
                    // select indexes 1 to 4 inclusive.
                    if (lastIndex > thisIndex)
                    {
                        fromIndex = thisIndex;
                        toIndex = lastIndex;
                    }
                    for (int i = 0; i < CurrentSelected.ItemsInfo.Count; i++)
                    {
                        var model = CurrentSelected.ItemsInfo[i];
                        // The import tile is skipped, so it stays unselected even inside the
                        // range.
                        if (model.IsImport) continue;
                        //从from到to之间的素材将被选中
                        if (i >= fromIndex && i <= toIndex)
                        {
                            if (!model.IsSelected) model.IsSelected = true;
                            model.LastTimeSelectionStatus = true;
                        }
                        else//其他已选中的状态将被置为false
                        {
                            if (model.IsSelected) model.IsSelected = false;
                            model.LastTimeSelectionStatus = false;
                        }
                    }
                    item.IsSelected = true;
                    return;
                }
                #endregion

                #region Ctrl
                // Ctrl toggles only this item and leaves the others untouched, so several items
                // can be marked last clicked; the Shift branch picks the newest of them by
                // LastClickTime.
                if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
                {
                    item.IsSelected = !item.IsSelected;
                    item.LastTimeSelectionStatus = item.IsSelected;
                    item.IsLastClickItem = true;
                    return;
                }
                #endregion

                //click
                {
                    item.IsLastClickItem = true;
                    // Clicking an already-selected item keeps the whole selection, so a multi-item
                    // drag can start from it.
                    if (item.IsSelected)
                    {
                        item.LastTimeSelectionStatus = item.IsSelected;
                        return;
                    }
                    item.IsSelected = true;
                    item.LastTimeSelectionStatus = item.IsSelected;
                    // Otherwise only this item stays selected, and every other item loses its
                    // last-click mark, which makes this item the next Shift anchor.
                    foreach (var model in CurrentSelected.ItemsInfo)
                    {
                        if (model == item) continue;
                        if (model.IsSelected) model.IsSelected = false;
                        model.IsLastClickItem = false;
                        model.LastTimeSelectionStatus = model.IsSelected;
                    }
                }
            }
        }
        #endregion

        #region 加载方法
        /// <summary>
        /// 加载数据
        /// </summary>
        public override void LoadData()
        {
            // One import tile instance is shared by all four categories at index 0, so its flags
            // are shared too.
            MaterialModel importModel = new MaterialModel()
            {
                Category = "None",
                DisplayName = "Import Media Files",
                // The tile stands for files on this machine: nothing to download.
                IsDownload = true,
                ThumImagePath = Path.Combine(PathUtils.AppPath, "images/defult/lmport_big_nor.png")
            };
            MaterialModelProxy importBox = new MaterialModelProxy(importModel);
            importBox.IsImport = true;
            // My Album is first, which makes it the category shown at the end of loading.
            var nameList = new List<string>() { MediaType.My_Album, MediaType.Videos, MediaType.Music, MediaType.Pictures };
            nameList.ForEach(a =>
            {
                MaterialModelCategory category = new MaterialModelCategory() { CategoryName = a };
                category.ItemsInfo.Add(importBox);
                Categories.Add(category);
            });
            var myAlbumCategory = Categories.FirstOrDefault(a => a.CategoryName.Equals(MediaType.My_Album, StringComparison.OrdinalIgnoreCase));
            // Cached items are appended in cache order to My Album and, through
            // AddMaterialModelFromCache, to their own category.
            var lst = m_mediaService.LoadData();
            if (lst != null && lst.Count != 0)
            {
                lst.ForEach(a =>
                {
                    AddMaterialModelFromCache(a, myAlbumCategory);
                });
            }



            MusicLoader musicLoader = new MusicLoader();
            List<MaterialModel> templateConfigsMusicModels = null;

            // Template music comes from the Configs/Templates/Music folder, or from
            // ElementsService when the new configuration is prepared. It goes into Music only, not
            // into My Album.
            if (!ElementsService.IsNewConfigPrepared)
            {
                string templateConfigsMusicDir = Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Music");
                templateConfigsMusicModels = musicLoader.LoadMultipleMaterial(templateConfigsMusicDir).ToList();
            }
            else
            {
                var eles = ElementsService.GetElementsByRscType(ResourceTypes.Music);
                templateConfigsMusicModels = musicLoader.LoadMultipleMaterial(eles).ToList();
            }

            if (templateConfigsMusicModels != null && templateConfigsMusicModels.Count != 0)
            {
                // Matched case-sensitively, unlike the My Album lookups.
                var musicCategory = Categories.FirstOrDefault(a => a.CategoryName == MediaType.Music);
                if (musicCategory != null)
                {
                    var orderdConfigsMusicModels = templateConfigsMusicModels.OrderBy(a => a.SortIndex);
                    if (ElementsService.IsNewConfigPrepared)
                    {
                        // The second OrderBy re-sorts the whole sequence by IsOldResource. LINQ
                        // ordering is stable, so SortIndex order survives inside each group, and
                        // resources with IsOldResource false come first. Example: new items with
                        // SortIndex 3 and 1 and an old one with 2 end as 1, 3, 2.
                        orderdConfigsMusicModels = orderdConfigsMusicModels.OrderBy(a => (a.ElementModel as ElementFile).IsOldResource);
                    }
                    orderdConfigsMusicModels.ToList().ForEach(a =>
                    {
                        musicCategory.ItemsInfo.Add(new MaterialModelProxy(a));
                    });
                }
            }
            CurrentSelected = Categories.FirstOrDefault();
        }
        #endregion

        #region Methods
        /// <summary>
        /// 添加到集合中,调用时必须保证数据无重复
        /// </summary>
        /// <param name="model"></param>
        /// <param name="all"></param>
        public void AddMaterialModel(MaterialModel model, ICategory all)
        {
            MaterialModelProxy proxyModel = new MaterialModelProxy(model);
            // Index 1 keeps the import tile at 0 and puts the newest import at the top of the
            // items. The same proxy goes into both lists, so selection and added flags change in
            // both at once. If no category matches, the item is logged and shown only in My Album.
            all.ItemsInfo.Insert(1, proxyModel);
            all.Count = -1;
            var category = Categories.FirstOrDefault(a => a.CategoryName.Equals(model.Category, StringComparison.OrdinalIgnoreCase));

            if (category == null)
            {
                m_loger.Log(LogType.Info, "MediaMainWindowVM AddMaterialModel,Category not found：" + model.Category);
            }
            else
            {
                category.ItemsInfo.Insert(1, proxyModel);
                category.Count = -1;
            }
        }
        /// <summary>
        /// 添加到集合中
        /// </summary>
        /// <param name="model"></param>
        /// <param name="all"></param>
        public void AddMaterialModelFromCache(MaterialModel model, ICategory all)
        {
            MaterialModelProxy proxyModel = new MaterialModelProxy(model);
            // Appending keeps the cached order, unlike AddMaterialModel, which puts each item at
            // the top.
            all.ItemsInfo.Add(proxyModel);
            all.Count = -1;
            var category = Categories.FirstOrDefault(a => a.CategoryName.Equals(model.Category, StringComparison.OrdinalIgnoreCase));

            if (category == null)
            {
                m_loger.Log(LogType.Info, "MediaMainWindowVM AddMaterialModel,Category not found：" + model.Category);
                return;
            }
            category.ItemsInfo.Add(proxyModel);
            category.Count = -1;
        }

        /// <summary>
        /// 选中的项传输至PreviewWindow
        /// </summary>
        /// <returns></returns>
        private List<MaterialModel> GetDTOData()
        {
            // Selected items are sorted by SelectedTime, so the receiver gets them in the order
            // they were picked.
            var selectedItem = CurrentSelected.ItemsInfo.Where(n => n.IsSelected);
            //查询数据
            if (selectedItem.Count() == 0) return null;
            var data = selectedItem.OrderBy(n => n.SelectedTime).Select(n => (n as MaterialModelProxy).RealData);
            if (data == null) return null;
            // The list is materialized before the flags are cleared, because the query is deferred
            // and would find nothing once IsSelected is false.
            List<MaterialModel> selectedModels = data.ToList();
            //查询完成后，清空状态
            foreach (var m in selectedItem)
            {
                if (m.IsSelected)
                    m.IsSelected = false;
            }
            return selectedModels;
        }
        #endregion
        #region 通信的函数
        private bool CanDelete(object args)
        {
            var sItems = CurrentSelected.ItemsInfo.Where(n => n.IsSelected && !n.IsSystem && !n.IsImport);
            if (sItems == null || sItems.Count() == 0) return false;
            return true;
        }

        private bool CanDownloadAll(object args)
        {
            return CurrentSelected.ItemsInfo.Any(it => !it.IsDownload && !it.IsDownloading);
        }

        private void OnSaveMediaData(string obj)
        {
            System.Console.WriteLine("MediaModule 收到 SaveMediaData_Token");
            List<MaterialModel> lst = new List<MaterialModel>();
            //先清空原来缓存的数据
            m_mediaService.Clear();
            //Save My Album cache data.
            var myAlbumCategory = Categories.FirstOrDefault(a => a.CategoryName.Equals(MediaType.My_Album, StringComparison.OrdinalIgnoreCase));
            if (myAlbumCategory == null || myAlbumCategory.Count == 0) return;
            // Each item is cast to MaterialModelProxy as the loop reads it.
            foreach (MaterialModelProxy item in myAlbumCategory.ItemsInfo)
            {
                if (item.IsImport || item.IsSystem) continue;
                lst.Add(item.RealData);
            }
            if (lst.Count == 0) return;
            m_mediaService.SaveData(lst);
        }

        private void OnImportSource(string args)
        {
            // After importing through the file picker, the first category (My Album) is shown.
            DoImport(null);
            CurrentSelected = Categories.FirstOrDefault();
        }

        /// <summary>
        /// Files dropped on the media list or the timeline: imported as DoImport imports them.
        /// </summary>
        private void OnImportMaterial(Tuple<List<string>, Action<List<MaterialModel>>> args)
        {
            // An empty drop list does nothing. Otherwise the tuple's action is the callback that
            // receives the models in drop order.
            if (args.Item1.Count == 0)
                return;
            ImportFiles(args.Item1, args.Item2);
        }

        private void OnResetWindowLayout(string args)
        {
            MaterialModel importModel = new MaterialModel()
            {
                Category = "None",
                DisplayName = "Import Media Files",
                IsDownload = true,
                ThumImagePath = Path.Combine(PathUtils.AppPath, "images/defult/lmport_big_nor.png")
            };
            MaterialModelProxy importBox = new MaterialModelProxy(importModel);
            importBox.IsImport = true;

            var musicCategory = Categories.FirstOrDefault(a => a.CategoryName == MediaType.Music);
            // Music is cleared first, so cached music items re-added by the album reload come
            // before the template music, and the tile is put back in front of both at the end.
            musicCategory.ItemsInfo.Clear();

            // The album reload below adds each cached item to its own category as well.
            foreach (var category in Categories.Where(a => a.CategoryName == MediaType.Videos || a.CategoryName == MediaType.Pictures))
            {
                category.ItemsInfo.Clear();
                category.ItemsInfo.Add(importBox);
                category.Count = -1;
            }

            var myAlbumCategory = Categories.FirstOrDefault(a => a.CategoryName.Equals(MediaType.My_Album, StringComparison.OrdinalIgnoreCase));
            if (myAlbumCategory != null)
            {
                myAlbumCategory.ItemsInfo.Clear();

                var lst = m_mediaService.LoadData();
                if (lst != null && lst.Count != 0)
                {
                    lst.ForEach(a =>
                    {
                        AddMaterialModelFromCache(a, myAlbumCategory);
                    });
                }
            }

            // Music is reloaded from the template folder here, whichever source LoadData used, and
            // sorted by SortIndex only.
            MusicLoader musicLoader = new MusicLoader();
            string templateConfigsMusicDir = Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Music");
            var templateConfigsMusicModels = musicLoader.LoadMultipleMaterial(templateConfigsMusicDir).ToList();
            if (templateConfigsMusicModels != null && templateConfigsMusicModels.Count != 0)
            {
                templateConfigsMusicModels.OrderBy(a => a.SortIndex).ToList().ForEach(a =>
                {
                    musicCategory.ItemsInfo.Add(new MaterialModelProxy(a));
                });
            }

            // The tile is added back at index 0 after loading, because Clear removed it. This tile
            // is the new instance that "Videos" and "Pictures" got above.
            myAlbumCategory.ItemsInfo.Insert(0, importBox);
            musicCategory.ItemsInfo.Insert(0, importBox);

            myAlbumCategory.Count = -1;
            musicCategory.Count = -1;
        }
        #endregion
    }
}
