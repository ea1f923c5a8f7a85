/*
 * Hosts the PanAndZoom material list and turns messenger notifications into WPF drag operations.
 * The constructor subscribes to the PanAndZoom mouse-move token. When the view model broadcasts
 * the selected materials on that token, the view logs each one and starts a drag carrying that
 * list. Together with ModuleName and RegionName, it lets the navigation service place the view in
 * the main region.
 */
#region

using System.Windows.Controls;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MVVMLight.Messaging;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using MovieMaker.Bll.Services;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.ViewModels;
using WelteTra.Modules.PanAndZoomModule.ViewModels;
using MovieMaker.Common.Utls;
using MovieMaker.Models.Model;
using MovieMaker.Models.Interfaces;
using System.Linq;

#endregion

namespace WelteTra.Modules.PanAndZoomModule
{
	public partial class PanAndZoomView : UserControl , IView
	{
	    
	    public PanAndZoomView()
	    {
	        this.InitializeComponent();
           
	        // The view registers itself as recipient, so the subscription lasts as long as the
	        // messenger keeps this registration.
	        Messenger.Default.Register<List<MaterialModel>>(this, PanAndZoomMsgTokenType.PanAndZoom_Token_MouseMove, DoMouseMove);
	    }
	   
        /// <summary>
        /// Each material is logged before the drag starts; DragDrop.DoDragDrop does not return
        /// until the drop ends, so the list object itself is the drag data the target receives.
        /// </summary>
        private void DoMouseMove(IEnumerable<MaterialModel> models)
	    {
	        foreach (var item in models)
        {
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, $"Drop PanAndZoom name({item.DisplayName}) category({item.Category})", null);
        }
		
        DragDrop.DoDragDrop(this, models, DragDropEffects.All);
	    }
        #region IView 接口

        /// <summary>
        /// This name must match what PanAndZoomModule passes into its MenuInfo, since the module
        /// reads it from this property.
        /// </summary>
        public string ModuleName => "PanAndZoomModule";

        public string RegionName => RegionNames.MainRegion;

        public void Activate()
        {
        }

        #endregion
    }
}
