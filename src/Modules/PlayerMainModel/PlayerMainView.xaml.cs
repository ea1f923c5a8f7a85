/*
 * Player panel view: it wires the embedded playback panel to PlayerMainVM and the static
 * PlayManager. The constructor subscribes to messenger tokens for keyboard shortcuts and
 * full-screen requests, hooks panel resizing, and then creates and binds the view model. On the
 * first Loaded event only, the play manager is bound to the panel's window handle. Full screen
 * opens as a modal FullScreen window that takes the current time, volume and progress bar. When it
 * closes, volume and the full/exit button pair are restored. Progress-bar events seek the
 * PlayManager by frame number.
 */
#region

using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.StoryTimeline.TimeLine;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MVVMLight.Messaging;
using MovieMaker.Bll.Services;
using MovieMaker.Models;
using MovieMaker.Models.Model;
using MovieMaker.StoryTimeline.TimeLine.Utils;
using MovieMaker.ViewModels;
using Point = System.Windows.Point;

#endregion

namespace WelteTra.Modules.PlayerMainModel
{
    /// <summary>
    ///     Interaction logic for PlayerMainView.xaml
    /// </summary>
    public partial class PlayerMainView : UserControl, IView
    {
        /// <summary>
        /// Created in the constructor after the handlers are hooked up; the handlers read it only
        /// when events fire, which comes after it is set.
        /// </summary>
        private PlayerMainVM _ViewModel;

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag keeps the
        /// play manager from being set up twice.
        /// </summary>
        private bool isFirst = true;
        public PlayerMainView()
        {
            InitializeComponent();

            this.Loaded += PlayerMainView_Loaded;
            // Keys broadcast on the OnPreviewKeyUp_Backward5s token reach the shortcut handler below whichever
            // element has focus.
            Messenger.Default.Register<KeyEventArgs>(this, EnumType.MessageTokenType.OnPreviewKeyUp_Backward5s, t => UserControl_PreviewKeyUp(t));
            // ShowDialog blocks until the full-screen window closes. Only then is false sent on
            // FullScreen_TokenState and focus returned to the play button, so the keys work again
            // here.
            Messenger.Default.Register<bool>(this, TimeLineTokenType.FullScreen_Token, isFulleScreen =>
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Normal, "Play Get RenameHtmlAfter_Token", null);
                FullScreen fs = new FullScreen();
                fs.SyncCurrentTime(_ViewModel.CurrentTimeStr, _ViewModel.TotalTimeStr, _ViewModel.Soundvolume, _ViewModel.oldsliderVolum, pBarPro);
                // FullScreen_Closed receives the slider volume from the full-screen window and
                // copies it back into the view model.
                fs.CloseFull += FullScreen_Closed; //订阅全屏关闭方法
                fs.ShowDialog();

                Messenger.Default.Send<bool?>(false, TimeLineTokenType.FullScreen_TokenState);

                BtnPlay.Focus();
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Normal, "btnPlayPause Focused is " + BtnPlay.IsFocused, null);
            });

            // Resizing is ignored during export; the null-conditional covers events that fire
            // before the view model is assigned.
            playPanel.SizeChanged += (a, b) =>
            {
                if (SystemState.IsExporting)
                {
                    return;
                }
                _ViewModel?.ResizePlayPanel(playPanel.Width, playPanel.Height);
            };

            _ViewModel = new PlayerMainVM();
            DataContext = _ViewModel;
        }

        private void PlayerMainView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isFirst)
            {
                return;
            }
            isFirst = false;
            try
            {
                // The panel's native window handle, cast to int, is given to the view model so
                // playback can draw into that panel.
                _ViewModel.InitiPlayManager((int)playPanel.Handle, playPanel.Width, playPanel.Height);
                Task.Run(() =>
                {
                    // The panel is shown only after a 50 ms delay on a worker thread, after the
                    // play manager was set up on the UI thread.
                    System.Threading.Thread.Sleep(50);
                    _ViewModel.IsHiddenPlayPanel = false;
                });
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, ex.StackTrace, ex);
            }
        }

        public string ModuleName => "PlayerMainModule";

        public string RegionName => RegionNames.PlayerRegion;

        public void Activate()
        {
        }

        private void BtnFull_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BtnShutDown.Visibility = Visibility.Visible;
                BtnFull.Visibility = Visibility.Hidden;
                ShowFullScreen();
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Only swaps the two buttons back; it does not change IsFullScreen.
        /// </summary>
        private void BtnShutDown_Click(object sender, RoutedEventArgs e)
        {
            BtnShutDown.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 播放窗口全屏
        /// </summary>
        private void ShowFullScreen()
        {
            // Sets the view-model flag and saves the edited font; the FullScreen window itself is
            // opened by the FullScreen_Token handler in the constructor.
            _ViewModel.IsFullScreen = true;

            _ViewModel.SaveEditFont();
        }

        /// <summary>
        /// 播放器全屏关闭的方法
        /// </summary>
        /// <param name="sliderVolum"></param>
        private void FullScreen_Closed(double sliderVolum)
        {
            _ViewModel.IsFullScreen = false;

            // The volume is truncated, not rounded: a slider value of 37.8 becomes 37.
            _ViewModel.Soundvolume = (int)sliderVolum;
            BtnShutDown.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 播放器快捷键
        /// </summary>
        /// <param name="e"></param>
        public void UserControl_PreviewKeyUp(KeyEventArgs e)
        {
            // Shortcuts are ignored while the view is hidden or font editing is active, so typing
            // text does not control playback.
            if (!this.IsVisible)
            {
                return;
            }

            if (_ViewModel.IsEditFont)
            {
                return;
            }
            switch (e.Key)
            {
                //播放暂停 空格键
                case Key.Space:
                    // Space goes through PlayCommand and only when PlayEnable is set; the arrow
                    // keys and Enter call PlayManager directly without that check.
                    if (_ViewModel.PlayEnable)
                    {
                        _ViewModel.PlayCommand.Execute(null);
                    }
                    break;
                //快退 左方向键
                case Key.Left:
                    PlayerMainVM.PlayManager.Back();
                    break;
                //快进 右方向键
                case Key.Right:
                    PlayerMainVM.PlayManager.Next();
                    break;
                //停止 回车键
                case Key.Enter:
                    PlayerMainVM.PlayManager.Stop();
                    break;
                default:
                    break;
            }
        }

        private void playPanel_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking enters full screen only when the full-screen button is enabled, and
            // unlike BtnFull_Click it does not swap the button visibility.
            if (BtnFull.IsEnabled)
            {
                ShowFullScreen();
            }
        }

        private void pBarPro_MouseLeave(object sender, MouseEventArgs e)
        {
            // When the pointer leaves with the bar at either end, the player seeks to that end
            // exactly: at Maximum it seeks to TotalFrameNo, and at 0 it seeks to frame 0.
            if (pBarPro.Value == pBarPro.Maximum)
            {
                PlayerMainVM.PlayManager.Seek(PlayerMainVM.PlayManager.TotalFrameNo, MovieCommand.SeekStreamPos);
            }
            else if (pBarPro.Value == 0)
            {
                PlayerMainVM.PlayManager.Seek(0, MovieCommand.SeekStreamPos);
            }
            // A further seek happens only while the left button is held. The bar value is
            // truncated to a frame number, so 120.9 seeks to frame 120.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            int frameno = (int)pBarPro.Value;
            PlayerMainVM.PlayManager.Seek(frameno, MovieCommand.SeekStreamPos);
        }

        private void pBarPro_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Up and Down as handled stops them from moving the progress bar.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }


        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Uses the rendered size of wfHost rather than the event's new size, passes it
                // through GetControlBounds, and gives the resulting width and height to the shared
                // diagram canvas.
                double height = wfHost.ActualHeight;
                double width = wfHost.ActualWidth;
                //统一比例计算
                System.Drawing.Rectangle paintBounds = WindowCalculation.GetControlBounds(
                    new System.Drawing.Rectangle(0, 0, (int)width, (int)height));

                DiagramCanvasManagement.Get_Instance.DiagramCanvas.SetBounds(paintBounds.Width, paintBounds.Height);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
    }
}
