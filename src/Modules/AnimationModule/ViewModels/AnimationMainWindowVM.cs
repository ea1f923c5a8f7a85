/*
 * Backs the animation browser. LoadData reads animation materials from a templates folder under
 * the application path, groups them into categories behind a leading "All" category, and selects
 * the first one. Drag and add actions first go through BeforeAdd, which leaves only the clicked
 * proxy selected in the current category. GetDTOData then collects the selected models, which are
 * sent on one of two messenger tokens: one starts a drag in the view, the other carries an add
 * command. A timeline selection message keeps IsTimeLineSelected current.
 */
using MovieMaker.Bll.Services;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.StoryTimeline;
using MovieMaker.StoryTimeline.TimeLine;
using MVVMLight.Messaging;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelteTra.Modules.AnimationModule.ViewModels
{
    public class AnimationMainWindowVM : ModulesBase
    {
        public AnimationMainWindowVM()
            : base()
        {
            MessengerHelper.Register<ITimeLineItem>(
                this,
                TimeLineTokenType.SelectedChanged,
                t =>
                {
                    // Adding is allowed only for a non-null timeline item whose content is an
                    // AddClipContent; any other case sets false.
                    this.IsTimeLineSelected = (t != null) && (t.ContentData is AddClipContent);//判断是否能添加
                });
        }

        private void BeforeAdd(object obj)
        {
            // A null argument leaves the existing selection untouched, so the send then uses
            // whatever is already selected.
            if (obj == null)
                return;
            foreach (var item in CurrentSelected.ItemsInfo)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
            }
            // An object that is not a MaterialModelProxy still clears the selection, so GetDTOData
            // finds nothing and the send is skipped.
            MaterialModelProxy proxy = obj as MaterialModelProxy;
            if (proxy != null)
            {
                proxy.IsSelected = true;
            }
        }

        public override void DoMouseMove(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            Messenger.Default.Send<List<MaterialModel>>(data, AnimationMsgTokenType.Animation_Token_MouseMove);
        }
        public override void DoCmdAdd(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            Messenger.Default.Send<List<MaterialModel>>(data, MessageTokenType.FilterCmdSend);
        }
        public override void LoadData()
        {
            MaterialModelCategory all = new MaterialModelCategory() { CategoryName = "All" };
            // All is added before the per-category entries, so it precedes them in Categories.
            this.Categories.Add(all);
            List<MaterialModelProxy> allProxys = new List<MaterialModelProxy>();
            string path = Path.Combine(PathUtils.AppPath, @"Configs" + @"\Templates" + "\\" + "WebmAnimarions");

            AnimationLoader animationLoader = new AnimationLoader();
            List<MaterialModel> result = animationLoader.LoadMultipleMaterial(path).ToList();
            if (result.Count != 0)
            {
                foreach (var categoryGroup in result.GroupBy(a => a.Category))
                {
                    MaterialModelCategory category = new MaterialModelCategory();
                    category.CategoryName = categoryGroup.Key;

                    // Items within a category are ordered by DisplayName, while All is sorted by
                    // Name below, so the two orders can differ.
                    foreach (var item in from b in categoryGroup
                                         orderby b.DisplayName
                                         select b)
                    {
                        MaterialModelProxy proxy = new MaterialModelProxy(item);
                        category.ItemsInfo.Add(proxy);
                        allProxys.Add(proxy);
                    }
                    this.Categories.Add(category);
                }

                // Each proxy object is shared between its own category and All, so its IsSelected
                // state is the same in both lists.
                allProxys.Sort((MaterialModelProxy a, MaterialModelProxy b) => { return a.Name.CompareTo(b.Name); });
                allProxys.ForEach(a =>
                {
                    all.ItemsInfo.Add(a);
                });
                CurrentSelected = this.Categories.FirstOrDefault();
            }
        }
        private List<MaterialModel> GetDTOData()
        {
            // Returns null rather than an empty list when nothing is selected, and both callers
            // then skip sending.
            var clips = CurrentSelected.ItemsInfo.Where(n => n.IsSelected).Select(n => (n as MaterialModelProxy).RealData);
            if (clips == null || clips.Count() == 0)
                return null;
            return clips.ToList();
        }
    }
}
