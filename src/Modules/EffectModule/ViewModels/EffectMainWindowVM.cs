/*
 * Backs the effect browser. LoadData builds an "All" category plus one category per material group
 * on a thread-pool task. It takes effects from a local templates folder, or from the element
 * service's effect elements once that service reports a new configuration. An item whose display
 * name is "none" is held back and placed first both in its category and in All. Selection, drag
 * and add work as in the animation view model, and a ReloadElements message naming the Effect type
 * is sent when loading ends.
 */
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using MovieMaker.ElementsManager;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.StoryTimeline;
using MovieMaker.StoryTimeline.TimeLine;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WelteTra.Modules.EffectModule.ViewModels
{
    public class EffectMainWindowVM : ModulesBase
    {
        public EffectMainWindowVM()
            : base()
        {
            MessengerHelper.Register<ITimeLineItem>(this, TimeLineTokenType.SelectedChanged, t =>
            {
                IsTimeLineSelected = (t != null) && (t.ContentData is AddClipContent);//判断是否能添加
            });
            this.loader = new EffectLoader();
            Messenger.Default.Register<List<ClientElementFile>>(this, MessageTokenType.ReloadElems, ReloadElems);
        }
        public override void DoMouseMove(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            Messenger.Default.Send<List<MaterialModel>>(data, EffectMsgTokenType.Effect_Token_MouseMove);
        }
        public override void DoCmdAdd(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            // Adds go out on DataCmdSend, whereas the animation view model sends the same action
            // on FilterCmdSend.
            Messenger.Default.Send<List<MaterialModel>>(data, MessageTokenType.DataCmdSend);
        }
        public override void LoadData()
        {
            // The whole load runs on a thread-pool thread, so LoadData returns immediately and
            // categories and CurrentSelected are set later from that thread.
            Task.Run(() => 
            {
                MaterialModelCategory all = new MaterialModelCategory() { CategoryName = "All" };
                AddCategory(all);
                List<MaterialModelProxy> allProxys = new List<MaterialModelProxy>();
                List<MaterialModel> result = null;
                // The source is chosen once per load: the local folder is used unless the element
                // service has a new configuration prepared.
                if (ElementsService.IsNewConfigPrepared == false)
                {
                #region Load Local Config
                    string path = Path.Combine(PathUtils.AppPath, @"Configs" + @"\Templates" + "\\" + "EffectNew");
                    result = loader.LoadMultipleMaterial(path).ToList();
                    #endregion
                }
                else
                {
                    try
                    {
                        var elements = ElementsService.GetElementsByRscType(ResourceTypes.Effect);
                        result = loader.LoadMultipleMaterial(elements).ToList();
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading service elements is logged and leaves result
                        // null, so no category beyond All is built, but the ReloadElements message
                        // is still sent.
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.ERROR, ex.Message, ex);
                
                    }
                }
                MaterialModelProxy CustomProxy = null;
                string customName = "none";
                MaterialModelCategory customParent = null;

                if (result != null && result.Count != 0)
                {
                    foreach (var categoryGroup in result.GroupBy(a => a.Category))
                    {
                        MaterialModelCategory category = new MaterialModelCategory();
                        category.CategoryName = categoryGroup.Key;
                        IOrderedEnumerable<MaterialModel> ordered = from b in categoryGroup
                                                                    orderby b.DisplayName
                                                                    select b;
                        // With a new configuration, the DisplayName order is sorted again by
                        // IsOldResource. Because OrderBy is stable, items whose flag is false come
                        // first and keep their DisplayName order. Example: A (old) and B (new)
                        // become B, A.
                        if (ElementsService.IsNewConfigPrepared)
                        {
                            ordered = from b in ordered
                                      orderby ((ElementFile)b.ElementModel).IsOldResource
                                      select b;
                        }
                        foreach (var item in ordered)
                        {
                            MaterialModelProxy proxy = new MaterialModelProxy(item);
                            // The match ignores case, so "None" also qualifies; the matching proxy
                            // is kept out of its category and out of the sorted All list.
                            if (item.DisplayName.Equals(customName, StringComparison.OrdinalIgnoreCase))
                            {
                                customParent = category;
                                CustomProxy = proxy;
                            }
                            else
                            {
                                category.ItemsInfo.Add(proxy);
                                allProxys.Add(proxy);
                            }
                        }
                        AddCategory(category);
                    }
                    if (CustomProxy != null && customParent != null)
                    {
                        // The "none" item is inserted at index 0 of its category and added to All
                        // before the sorted proxies, so it heads both lists.
                        customParent.ItemsInfo.Insert(0, CustomProxy);
                        all.ItemsInfo.Add(CustomProxy);
                    }
                    // All is sorted by Name and then, with a new configuration, stably regrouped
                    // so that non-old resources come first.
                    allProxys.Sort((MaterialModelProxy a, MaterialModelProxy b) =>
                    {
                        return a.Name.CompareTo(b.Name);
                    });
                    if (ElementsService.IsNewConfigPrepared)
                    {
                        allProxys = (from it in allProxys
                                     orderby ((ElementFile)it.RealData.ElementModel).IsOldResource
                                     select it).ToList<MaterialModelProxy>();
                    }
                    allProxys.ForEach((MaterialModelProxy a) =>
                    {
                        all.ItemsInfo.Add(a);
                    });

                    CurrentSelected = Categories.FirstOrDefault<ICategory>();
                }

                // Sent after every load attempt, including empty or failed ones.
                Messenger.Default.Send(ResourceTypes.Effect, MessageTokenType.ReloadElements);
            });
        }
        private void BeforeAdd(object obj)
        {
            // A null argument returns here and keeps the old selection; otherwise every item in
            // the current category is cleared so that only the clicked one ends up selected.
            if (obj == null)
            {
                return;
            }
            foreach (IListBoxItemData data in CurrentSelected.ItemsInfo)
            {
                if (data.IsSelected)
                {
                    data.IsSelected = false;
                }
            }
            MaterialModelProxy clip_item = obj as MaterialModelProxy;
            if (clip_item != null)
            {
                clip_item.IsSelected = true;
            }
        }
        private List<MaterialModel> GetDTOData()
        {
            // Returns null rather than an empty list when nothing is selected, and both callers
            // treat that as the signal to skip sending.
            var clips = CurrentSelected.ItemsInfo.Where(n => n.IsSelected).Select(n => (n as MaterialModelProxy).RealData);
            if (clips == null || clips.Count() == 0)
                return null;
            return clips.ToList();
        }
    }
}
