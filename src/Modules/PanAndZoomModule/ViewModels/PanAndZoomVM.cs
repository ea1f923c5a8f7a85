/*
 * Loads PanAndZoom materials into categories and turns the user's pick into a list of materials
 * sent over the messenger. LoadData builds an "All" category plus one category per material
 * Category, on a worker thread, from either a local template folder or the elements service.
 * DoMouseMove and DoCmdAdd share a path: BeforeAdd marks the one chosen item in CurrentSelected,
 * GetDTOData collects the marked items, and the list goes out on the drag token or the
 * drop-to-editor token. A timeline selection handler keeps IsTimeLineSelected in step with the
 * current timeline item.
 */
using System;
using System.Windows.Input;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MVVMLight.Messaging;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using MovieMaker.Bll.Services;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.ViewModels;
using MovieMaker.Common.Utls;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.StoryTimeline;
using MovieMaker.StoryTimeline.TimeLine;
using System.Threading.Tasks;
using System.IO;

namespace WelteTra.Modules.PanAndZoomModule.ViewModels
{
    public class PanAndZoomVM : ModulesBase
    {
        public PanAndZoomVM()
        { 
            // Timeline selection messages drive IsTimeLineSelected; the loader created next is
            // what LoadData uses, so it must exist before LoadData is called.
            MessengerHelper.Register<ITimeLineItem>(this,
                TimeLineTokenType.SelectionChanged_Token, OnTimeLineSelectionChanged);
            loader = new PanAndZoomLoader();
            // Updates to page resources are routed to ReloadElems.
            Messenger.Default.Register<List<ClientElementFile>>(this,EnumType.MessageTokenType.PageRscUpdated, ReloadElems);
        }


        /// <summary>
        /// Sends the chosen materials to PanAndZoomView, which starts the drag; nothing is sent
        /// when no item ends up selected.
        /// </summary>
        public override void DoMouseMove(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> mds = GetDTOData();
            if (mds == null)
                return;
            Messenger.Default.Send(mds, PanAndZoomMsgTokenType.PanAndZoom_Token_MouseMove);
        }

      
       

        /// <summary>
        /// Same selection path as DoMouseMove, but the list is sent with the DropToEditor token
        /// instead of starting a drag.
        /// </summary>
        public override void DoCmdAdd(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> mds = GetDTOData();
            if (mds == null)
                return;

            Messenger.Default.Send(mds, EnumType.MessageTokenType.DropToEditor);

        }

        /// <summary>
        /// 从数据库或文件载入数据
        /// </summary>
        public override void LoadData()
        {
            // Runs on the thread pool, so LoadData returns at once; listeners learn that loading
            // has finished from the PageRscLoaded message sent at the end.
            Task.Run(() =>
            {
                MaterialModelCategory allCategory = new MaterialModelCategory() { CategoryName = "All" };
                // "All" is added before any real category, so it comes ahead of them in Categories
                // when AddCategory appends in call order.
                AddCategory(allCategory);


                List<MaterialModelProxy> allProxys = new List<MaterialModelProxy>();
                List<MaterialModel> materials = null;
                // Until the new configuration is ready, materials come from the local
                // Configs/Templates/PanAndZoom folder; after that, from the elements service's
                // PanAndZoom entries.
                if (!ElementsService.IsNewConfigPrepared)
                {
                    var elementsPath = Path.Combine(PathUtils.AppPath, "Configs", "Templates", "PanAndZoom");
                    materials = loader.LoadMultipleMaterial(elementsPath).ToList();
                }
                else
                {
                    try
                    {
                        List<ClientCategoryFile> newElems = ElementsService.GetElementsByRscType(ResourceTypes.PanAndZoom);
                        materials = loader.LoadMultipleMaterial(newElems).ToList();
                    }
                    catch (Exception e)
                    {
                        // A failure is only logged; materials stays null, the grouping below is
                        // skipped, and the loaded message is still sent.
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, e.Message, e);
                    }
                }

                MaterialModelProxy firstElement = null;
                // Any material whose DisplayName equals "none", ignoring case, is held back so it
                // can be placed first.
                var firstElementName = "none";
                MaterialModelCategory firstCategory = null;

                if (materials != null && materials.Count != 0)
                {
                    var categoryGroups = from m in materials group m by m.Category;

                    foreach (var categoryGroup in categoryGroups)
                    {
                        // 素材分类
                        MaterialModelCategory category = new MaterialModelCategory();
                        category.CategoryName = categoryGroup.Key;

                        var ordered = from m in categoryGroup orderby m.DisplayName select m;
                        // 使用本地数据, 总是将老资源排在最后
                        if (ElementsService.IsNewConfigPrepared)
                        {
                            // LINQ orderby is stable, so sorting on IsOldResource puts new
                            // resources (false) before old ones (true) and keeps the DisplayName
                            // order within each group.
                            ordered = from m in ordered orderby ((ElementFile)m.ElementModel).IsOldResource select m;
                        }

                        // 素材
                        foreach (MaterialModel material in ordered)
                        {
                            MaterialModelProxy proxy = new MaterialModelProxy(material);

                            if (material.DisplayName.Equals(firstElementName, StringComparison.OrdinalIgnoreCase))
                            {
                                firstCategory = category;
                                firstElement = proxy;
                                // The held-back item skips the normal adds, so it is not added
                                // twice; if several match, only the last one is kept and placed.
                                continue;
                            }

                            category.ItemsInfo.Add(proxy);
                            allProxys.Add(proxy);
                        }

                        // 加入该素材的分类列表
                        AddCategory(category);
                    }


                    // 将标准素材插入到指定的最前面一栏
                    if (firstElement != null && firstCategory != null)
                    {
                        // Example: category X holding "B", "none" and "A" ends up as none, A, B,
                        // and "none" also becomes the first entry of All.
                        firstCategory.ItemsInfo.Insert(0, firstElement);
                        allCategory.ItemsInfo.Add(firstElement);
                    }

                    // Sorts the rest of All by Name; the held-back item was added to All already
                    // and is unaffected.
                    allProxys.Sort((a, b) => a.Name.CompareTo(b.Name));

                    // 使用本地数据，总是将老资源排在最后
                    if (ElementsService.IsNewConfigPrepared)
                    {
                        // This reorder is stable too, so old resources move to the end of All and
                        // the Name order is kept inside each group.
                        allProxys = (from it in allProxys
                                     orderby ((ElementFile)it.RealData.ElementModel).IsOldResource
                                     select it).ToList();
                    }
                    // 把从各个具体的category中找到的material model放入all category中
                    allProxys.ForEach(a => allCategory.ItemsInfo.Add(a));

                    // Runs only when materials were found, so a failed or empty load leaves
                    // CurrentSelected unchanged.
                    CurrentSelected = Categories.FirstOrDefault();
                }


                // Sent on every path, including a failed or empty load.
                Messenger.Default.Send(ResourceTypes.PanAndZoom, EnumType.MessageTokenType.PageRscLoaded);
            });
          
        }
        /// <summary>
        /// A null argument returns before clearing anything, which keeps any earlier selection. Any
        /// other value first clears every IsSelected flag in the current category, so at most the
        /// passed proxy stays selected. A value that is not a MaterialModelProxy leaves nothing
        /// selected.
        /// </summary>
        private void BeforeAdd(object obj)
        {
            if (obj == null)
                return;

            foreach (var item in CurrentSelected.ItemsInfo)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
            }

            if (obj is MaterialModelProxy elemDto)
            {
                elemDto.IsSelected = true;
            }
        }

        /// <summary>
        /// 从Category选中的ItemsInfo中获取数据
        /// </summary>
        /// <returns></returns>
        private List<MaterialModel> GetDTOData()
        {
            var selected = from n in CurrentSelected.ItemsInfo
                           where n.IsSelected
                           select n;
            var data = from t in selected
                       select (t as MaterialModelProxy).RealData;

            // The query is never null itself; Count() runs it, and ToList runs it again.
            if (data == null || data.Count() == 0)
            {
                return null;
            }
            return data.ToList();
        }
        #region 侦听Messenger  
        /// <summary>
        /// True only when a timeline item is selected and its ContentData is an AddClipContent;
        /// clearing the selection (null) sets it to false.
        /// </summary>
        void OnTimeLineSelectionChanged(ITimeLineItem t)
        {
            IsTimeLineSelected = t!= null? t.ContentData is AddClipContent : false;
        }
        #endregion
    }
}
