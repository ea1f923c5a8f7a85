/*
 * Builds the transition list from the transition templates under the application folder and sends
 * the chosen transitions onward by message. LoadData fills an "All" category and one category per
 * Category value, and each MaterialModelProxy is shared by its own category and "All". A drag or
 * Add first makes the given item the only selected one of CurrentSelected through BeforeAdd.
 * GetDTOData then collects the RealData of the selected items, and the list is sent under the drag
 * or add token. Nothing is sent when no item is selected.
 */
using MovieMaker.Bll.Services;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.EnumType;
using MVVMLight.Messaging;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WelteTra.Modules.TransitionModule.ViewModels
{
    /// <summary>
    /// The transition list: the transitions of the local Configs\Templates\Transition folder, one
    /// category per folder after "All". Dragging an item hands it to the view under
    /// TransitionMsgType.Transition_Token_MouseMove; Add sends it under DataCmdSend.
    /// </summary>
    public class TranMainWindowVM : ModulesBase
    {
        public TranMainWindowVM()
            : base()
        {
            this.loader = new TransitionLoader();
        }

        public override void DoMouseMove(object obj)
        {
            // Selecting first means the message carries just the dragged item. A null obj keeps
            // the existing selection, so several selected items may be sent.
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            Messenger.Default.Send<List<MaterialModel>>(data, TransitionMsgType.Transition_Token_MouseMove);
        }

        public override void DoCmdAdd(object obj)
        {
            BeforeAdd(obj);
            List<MaterialModel> data = GetDTOData();
            if (data == null)
                return;
            Messenger.Default.Send<List<MaterialModel>>(data, MessageTokenType.DataCmdSend);
        }

        /// <summary>
        /// Loads on a thread-pool thread; categories are added through the dispatcher.
        /// </summary>
        public override void LoadData()
        {
            Task.Run(() =>
            {
                MaterialModelCategory all = new MaterialModelCategory() { CategoryName = "All" };
                AddCategory(all);
                string path = Path.Combine(PathUtils.AppPath, @"Configs\Templates\Transition");
                List<MaterialModel> result = loader.LoadMultipleMaterial(path).ToList();
                // With no templates, "All" stays empty and CurrentSelected is left unchanged.
                if (result.Count == 0)
                    return;
                var allProxys = new List<MaterialModelProxy>();
                foreach (var group in result.GroupBy(a => a.Category))
                {
                    MaterialModelCategory category = new MaterialModelCategory() { CategoryName = group.Key };
                    foreach (var item in group.OrderBy(b => b.DisplayName))
                    {
                        // The same proxy goes into the category and "All", so an IsSelected change
                        // on it shows in both lists.
                        var proxy = new MaterialModelProxy(item);
                        category.ItemsInfo.Add(proxy);
                        allProxys.Add(proxy);
                    }
                    AddCategory(category);
                }
                // "All" is ordered by Name across categories, while each category is ordered by
                // DisplayName.
                allProxys.Sort((a, b) => a.Name.CompareTo(b.Name));
                // Items go into "All" and CurrentSelected is set on the UI thread, after every
                // category has been added.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    allProxys.ForEach(a => all.ItemsInfo.Add(a));
                    all.Count = all.ItemsInfo.Count;
                    CurrentSelected = all;
                });
            });
        }

        /// <summary>
        /// Makes obj the only selected item of the current category; null keeps the selection.
        /// </summary>
        private void BeforeAdd(object obj)
        {
            if (obj == null || CurrentSelected == null)
                return;
            // Clearing the whole current category makes a new item replace the selection rather
            // than add to it.
            foreach (IListBoxItemData data in CurrentSelected.ItemsInfo)
            {
                data.IsSelected = false;
            }
            if (obj is MaterialModelProxy item)
            {
                item.IsSelected = true;
            }
        }

        private List<MaterialModel> GetDTOData()
        {
            if (CurrentSelected == null)
                return null;
            var clips = CurrentSelected.ItemsInfo.Where(n => n.IsSelected).Select(n => (n as MaterialModelProxy).RealData).ToList();
            // An empty selection gives null, which both callers treat as nothing to send.
            return clips.Count == 0 ? null : clips;
        }

        /// <summary>
        /// Transitions are read from their template folder only; there are no downloadable ones.
        /// </summary>
        private class TransitionLoader : MaterialLoaderBase
        {
            protected override MaterialType Type
            {
                get { return MaterialType.Transition; }
            }
        }
    }
}
