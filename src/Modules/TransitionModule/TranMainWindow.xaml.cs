using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using System.Windows.Input;
using MovieMaker.Models;
using MovieMaker.Common.Base;
using System.Windows;
using MovieMaker.Models.Interfaces;
using MovieMaker.Common.Log4Net;
using MVVMLight.Messaging;
using WelteTra.Modules.TransitionModule.ViewModels;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Modules.TransitionModule
{
    /// <summary>
    /// TranMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TranMainWindow : UserControl, IView
    {
        public TranMainWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<List<MaterialModel>>(this, TransitionMsgType.Transition_Token_MouseMove, DoMouseMove);
        }

        void DoMouseMove(IEnumerable<MaterialModel> models)
        {
            foreach (var item in models)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "Drop Transition name(" + item.DisplayName + ") category(" + item.Category + ")", null);
            }
            System.Windows.DragDrop.DoDragDrop(this, models, System.Windows.DragDropEffects.All);
        }

        #region IView members

        public string ModuleName
        {
            get
            {
                return "TransitionModule";
            }
        }

        public string RegionName
        {
            get
            {
                return MovieMaker.Infrastructure.Enums.RegionNames.MainRegion;
            }
        }

        public void Activate()
        {
        }
        #endregion IView members

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
#if DEBUG
            Console.WriteLine("TranMainWindow contextMenu Opened");
#endif
            IListBoxItemData itemDataContext = null;
            Point position = Mouse.GetPosition(transListBox.listBox);
            ItemsControl itemsControl = transListBox.listBox;
            for (Int32 i = 0; i < itemsControl.Items.Count; i++)
            {
                FrameworkElement container = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container != null)
                {
                    Point pointRelativeToItemsControl = container.TranslatePoint(new Point(0, 0), itemsControl);
                    var reatangle = new Rect(pointRelativeToItemsControl.X, pointRelativeToItemsControl.Y, container.ActualWidth, container.ActualHeight);
                    var data = container.DataContext as IListBoxItemData;
                    if (data != null && !data.IsImport && reatangle.Contains(position))
                    {
                        itemDataContext = data;
                        break;
                    }
                }
            }
            if (itemDataContext == null)
                return;
            if (itemDataContext.IsSelected)
                return;
            itemDataContext.IsSelected = true;
            itemDataContext.IsLastClickItem = true;
            itemDataContext.LastTimeSelectionStatus = true;

            var dataContext = this.DataContext as TranMainWindowVM;
            if (dataContext == null)
                return;

            foreach (var item in dataContext.CurrentSelected.ItemsInfo)
            {
                if (item != itemDataContext)
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                    item.IsLastClickItem = false;
                    item.LastTimeSelectionStatus = item.IsSelected;
                }
            }
        }
    }
}
