using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using MovieMaker.Models.JsonModels;
using MovieMaker.Common;
using MovieMaker.Common.Base;
using WelteTra.AppStart;
using MVVMLight.Messaging;
using MovieMaker.StoryTimeline;
using MovieMaker.Bll.Services;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.StoryTimeline.Unitity;
using MovieMaker.Models.Base;
using MovieMaker.StoryTimeline.Manage;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Modules.TransitionSetModule
{
    /// <summary>
    ///TransitionSetView.xaml 的交互逻辑
    /// </summary>

    public partial class TransitionSetView : UserControl, IView
    {
        OptManager tran_optManager;
        SynchronizationContext m_sync;
        double t_settingTime = 1.0;
        AddTransitionContent _dataContext;
        AddTransitionContent m_setting;
        string[] durationList = { "0.25", "0.5", "1.0", "1.5", "2.0" };
        public static event EventHandler TransitionNoteHandler;
        public TransitionSetView()
        {
            InitializeComponent();
            this.Loaded += TransitionSetView_Loaded;
        }

        public TransitionSetView(OptManager _Operator, AddTransitionContent dataContent)
        {
            InitializeComponent();
            this.Loaded += TransitionSetView_Loaded;
            m_sync = SynchronizationContext.Current;
            tran_optManager = _Operator;
            InitParam(dataContent);

            Messenger.Default.Register<AddTransitionContent>(this, TimeLineTokenType.DataContext_Step2, content =>
            {
                if (content.Duration == 0.25)
                {
                    this.tran_timeSpan_cbBEdit.SelectedItem = content.Duration.ToString("0.00", CultureInfo.InvariantCulture);
                }
                else
                {
                    this.tran_timeSpan_cbBEdit.SelectedItem = content.Duration.ToString("0.0", CultureInfo.InvariantCulture);
                }
                TransitionMode = content.TransitionType;
                RefreshTransitionMode();
            });
        }

        private void InitParam(AddTransitionContent dataContent)
        {
            var dataContext = new AddTransitionContent
            {
                ID = dataContent.ID,
                BeginTime = dataContent.BeginTime,
                ClipAID = dataContent.ClipAID,
                ClipBID = dataContent.ClipBID,
                Duration = dataContent.Duration,
                EndTime = dataContent.EndTime,
                In = dataContent.In,
                TransitionType = dataContent.TransitionType,
                Property = dataContent.Property,
                TrackType = dataContent.TrackType,
                TrackID_A = dataContent.TrackID_A,
                TrackID_B = dataContent.TrackID_B,
                Title = dataContent.Title,
                RawModel = dataContent.RawModel,
                Index_A = dataContent.Index_A,
                Index_B = dataContent.Index_B
            };

            this.UpdateDataContext(dataContext);
            _dataContext = dataContent;
        }

        public MovieMaker.Models.Model.EnumType.TransitionType TransitionMode
        {
            get
            {
                if (m_setting == null)
                {
                    return TransitionType.PREFIX;
                }
                else
                    return m_setting.TransitionType;
            }
            set
            {
                if (m_setting == null)
                    return;
                if (value == m_setting.TransitionType)
                    return;
                m_setting.TransitionType = value;
            }
        }

        void OnSettingChanged()
        {
            AddClipContent _pcontent = tran_optManager.OptData.Logs._videos.FirstOrDefault(t => t.ID == m_setting.ClipAID);
            AddClipContent _ncontent = tran_optManager.OptData.Logs._videos.FirstOrDefault(t => t.ID == m_setting.ClipBID);
            //record undo
            var transUtil = new TransitionUpdate();

            CommandModel deleteCommand = transUtil.GetDeleteCommand(m_setting);
            AddTransitionContent newTransition = TransitionUtil.CreateTransitionContent(_pcontent, _ncontent, TransitionMode, m_setting.RawModel, t_settingTime, tran_optManager.OptData);
            newTransition.ID = this.m_setting.ID;
            CommandModel addCommand = transUtil.GetAddCommand(newTransition);


            tran_optManager.OptData.Logs._transitions.RemoveAll(t => t.ID == _dataContext.ID);
            tran_optManager.OptData.Logs._transitions.Add(newTransition);

            CommandModel commandModel = new CommandModel();
            commandModel.Add(deleteCommand.JsonContentList);
            commandModel.Add(addCommand.JsonContentList);
            CommandFactory.Instance.AddCommand(commandModel);


            m_setting.ID = newTransition.ID;
            m_setting.In = newTransition.In;
            m_setting.Out = newTransition.Out;
            m_setting.Index_A = newTransition.Index_A;
            m_setting.Index_B = newTransition.Index_B;
            m_setting.Property = newTransition.Property;
            m_setting.TransitionType = newTransition.TransitionType;
            SetState();
            Messenger.Default.Send(new Tuple<AddTransitionContent, AddTransitionContent>(_dataContext, newTransition), MovieMaker.Models.Model.EnumType.MessageTokenType.TRAN_FinishedStep_2);
            _dataContext = newTransition;
        }

        private void SetState()
        {
            bool durationChanged = m_setting.Duration != 1.0;
            bool modeChanged = m_setting.TransitionType != TransitionType.OVERLAP;
            bool modified = durationChanged || modeChanged;
            this.BtnOK.IsEnabled = true;
            this.BtnReset.IsEnabled = modified;
        }

        public void UpdateDataContext(object dataContext)
        {
            var param = dataContext as AddTransitionContent;

            if (param == null)
                return;

            m_setting = param;
            RefreshDuration();
            RefreshTransitionMode();
            SetState();
        }

        void TransitionSetView_Loaded(object sender, RoutedEventArgs e)
        {
            tran_timeSpan_cbBEdit.Items.Clear();
            foreach (var item in durationList)
            {
                tran_timeSpan_cbBEdit.Items.Add(item);
            }
            // The constructor's selection went to the empty combo; it is made now the items exist.
            if (m_setting != null)
                RefreshDuration();
        }

        #region IView members

        public string ModuleName
        {
            get
            {
                return "TransitionSetModule";
            }
        }

        public string RegionName
        {
            get
            {
                return RegionNames.EditRegion;
            }
        }

        public void Activate()
        {
        }
        #endregion

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }
        void Reset()
        {
            tran_overlap_labelControl_Click(null, null);
            tran_timeSpan_cbBEdit.SelectedItem = "1.0";
            BtnReset.IsEnabled = false;
        }

        private void tranLablVisible()
        {
            tran_overlap_labelControlPre.Visibility = Visibility.Collapsed;
            tran_overlap_labelControl.Visibility = Visibility.Visible;
            tran_prefix_labelControlPre.Visibility = Visibility.Collapsed;
            tran_prefix_labelControl.Visibility = Visibility.Visible;
            tran_postfix_labelControlPre.Visibility = Visibility.Collapsed;
            tran_postfix_labelControl.Visibility = Visibility.Visible;
        }


        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            SystemState.IsEditState = false;
            SingletonBase<AppContextManager>.Instance.NavService.CloseView(this.RegionName);
        }
        #region InitTransitionMode
        private void tran_overlap_labelControl_Click(object sender, RoutedEventArgs e)
        {
#if DEBUG
            Console.WriteLine("soft_TransitionSetView OverLap pre");
#endif
            TransitionMode = TransitionType.OVERLAP;
            tranLablVisible();
            tran_overlap_labelControlPre.Visibility = Visibility.Visible;
            tran_overlap_labelControl.Visibility = Visibility.Collapsed;
            ApplyTransitionParam();
        }

        private void tran_prefix_labelControl_Click(object sender, RoutedEventArgs e)
        {
#if DEBUG
            Console.WriteLine("soft_TransitionSetView PreFix pre");
#endif
            TransitionMode = TransitionType.PREFIX;
            tranLablVisible();
            tran_prefix_labelControlPre.Visibility = Visibility.Visible;
            tran_prefix_labelControl.Visibility = Visibility.Collapsed;
            ApplyTransitionParam();
        }

        private void tran_postfix_labelControl_Click(object sender, RoutedEventArgs e)
        {
#if DEBUG
            Console.WriteLine("soft_TransitionSetView PostFix pre");
#endif
            TransitionMode = TransitionType.POSTFIX;
            tranLablVisible();
            tran_postfix_labelControlPre.Visibility = Visibility.Visible;
            tran_postfix_labelControl.Visibility = Visibility.Collapsed;
            ApplyTransitionParam();
        }

        private void BtnRetrun_Click(object sender, RoutedEventArgs e)
        {
            tran_postfix_labelControlPre.Visibility = Visibility.Visible;
            tran_postfix_labelControl.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Combo Box SelectionChanged
        private void tran_timeSpan_cbBEdit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tran_timeSpan_cbBEdit.SelectedItem == null || m_setting == null)
                return;
            t_settingTime = double.Parse(tran_timeSpan_cbBEdit.SelectedItem.ToString(), CultureInfo.InvariantCulture);
            if (m_setting.Duration != t_settingTime)
            {
                m_setting.Duration = t_settingTime;
                ApplyTransitionParam();
            }
        }

        void RefreshTransitionMode()
        {
            tranLablVisible();
            switch (TransitionMode)
            {
                case TransitionType.PREFIX:
                    {
                        tran_prefix_labelControlPre.Visibility = Visibility.Visible;
                        tran_prefix_labelControl.Visibility = Visibility.Collapsed;
                    }
                    break;
                case TransitionType.OVERLAP:
                    {
                        tran_overlap_labelControlPre.Visibility = Visibility.Visible;
                        tran_overlap_labelControl.Visibility = Visibility.Collapsed;
                    }
                    break;

                case TransitionType.POSTFIX:
                    {
                        tran_postfix_labelControlPre.Visibility = Visibility.Visible;
                        tran_postfix_labelControl.Visibility = Visibility.Collapsed;
                    }
                    break;
                default:
                    break;
            }
        }



        void ApplyTransitionParam()
        {
            Messenger.Default.Send(new Tuple<AddTransitionContent, Action<bool, TransitionType, double>>(
                m_setting, UpdateTransitionParam), MovieMaker.Models.Model.EnumType.MessageTokenType.TRAN_UpdateTransitionParam);
        }

        void RefreshDuration()
        {
            if (m_setting.Duration == 0.25)
            {
                this.tran_timeSpan_cbBEdit.SelectedItem = m_setting.Duration.ToString("0.00", CultureInfo.InvariantCulture);
            }
            else
            {
                this.tran_timeSpan_cbBEdit.SelectedItem = m_setting.Duration.ToString("0.0", CultureInfo.InvariantCulture);
            }
        }
        private void UpdateTransitionParam(bool success, TransitionType tranType, double duration)
        {
            if (success)
            {
                //update setting infomation.
                m_setting.Duration = duration;
                m_setting.TransitionType = tranType;
                TransitionMode = tranType;
                RefreshDuration();
                RefreshTransitionMode();
                this.OnSettingChanged();
            }
            // else - discard this modification, back to the previous setting
            else
            {
                m_setting.Duration = _dataContext.Duration;
                m_setting.TransitionType = _dataContext.TransitionType;
                TransitionMode =_dataContext.TransitionType;
                RefreshDuration();
                RefreshTransitionMode();
            }
        }
        #endregion
    }
}
