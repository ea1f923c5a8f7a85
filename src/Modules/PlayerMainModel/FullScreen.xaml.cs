/*
 * Drives a full-screen playback window that mirrors the main player. It subscribes to
 * PlayerMainVM.PlayManager progress and status events and posts their updates to the UI thread
 * through the captured synchronization context. Button, key and slider input goes back to the same
 * play manager. On load and again on closing it sends a PRE_FULL_SCREEN command through the client
 * proxy, so the player renders into or leaves the embedded playPanel. Two WinForms timers slide
 * the control bar GdPlay: the 200 ms mouse check starts a show phase when the pointer moves, and
 * the animation timer shifts the bar's bottom margin one unit per tick up to topMove and back down
 * to BottomMove. Closing unsubscribes, restores the display, disposes both timers and reports the
 * final slider volume through CloseFull.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Runtime.CompilerServices;

using MovieMaker.Models;
using MovieMaker.Bll;
using MovieMaker.Bll.Factoty;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.FullScreen;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;

namespace WelteTra.Modules.PlayerMainModel
{
    /// <summary>
    /// FullScreen.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreen : Window
    {
        public static readonly string f_mlt_xmlfile = "TempFiles/fullscreen.mmp";
        /// <summary>
        /// Current bottom margin of GdPlay; starting equal to BottomMove keeps the bar 80 units
        /// below the window edge until the first show phase.
        /// </summary>
        private double gbPlayMove = -80;
        private double BottomMove = -80;
        /// <summary>
        /// Its ticks drive the slide; a System.Windows.Forms.Timer raises Tick through the message
        /// loop of the creating thread, so Timer_Tick can set GdPlay.Margin directly.
        /// </summary>
        private System.Windows.Forms.Timer f_animation_timer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer f_mouseCheck_timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Fallback volume for unmuting when no earlier slider value was saved; SyncCurrentTime
        /// overwrites it with the main player's value.
        /// </summary>
        private int mainoldVolum = 10;
        private int f_realTime;
        private SolreVioLoger f_loger;
        /// <summary>
        /// Context of the constructing UI thread; the play manager handlers Post through it because
        /// their events are not assumed to arrive on that thread.
        /// </summary>
        private SynchronizationContext f_synContext;
        public double volume;
        private bool f_show;
        double topMove;//显示顶点位置
        double oldplyaMove;//开始位置
        /// <summary>
        /// Last pointer position seen by the mouse check; a tick starts a show phase only when the
        /// position differs from it.
        /// </summary>
        Point f_point;
        int oldsliderVolum;
        /// <summary>
        /// While true, the hide branch of Timer_Tick holds the bar still instead of lowering it.
        /// </summary>
        private bool isMouseMove;//判断鼠标是否在整体区域之内
        bool timerShowStop;

        /// <summary>
        /// Win32 ShowCursor: a nonzero status increments the cursor display counter and zero
        /// decrements it; the cursor shows while the counter is not negative.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowCursor", CharSet = CharSet.Auto)]
        public static extern void ShowCursor(int status);

        public FullScreen()
        {
            this.InitializeComponent();
            // Owning the main window keeps this window above it and closes it when the main window
            // closes.
            Owner = System.Windows.Application.Current.MainWindow;
            var sw = Stopwatch.StartNew();
            //动画实时效果
            f_animation_timer.Tick += new EventHandler(Timer_Tick);
            // An interval of 1 asks for the fastest ticks, so the slide speed is set by the
            // timer's real resolution rather than this number.
            f_animation_timer.Interval = 1;
            f_animation_timer.Start();


            f_mouseCheck_timer.Tick += new EventHandler(F_mouseCheck_Timer_Tick);
            f_mouseCheck_timer.Interval = 200;
            f_mouseCheck_timer.Start();

            f_loger = SolreVioLoger.Instance;
            // Must be captured before the next call, because the status handler posts through this
            // context.
            f_synContext = SynchronizationContext.Current;

            // Applies the current status once, so the play and pause buttons are right before any
            // status event arrives.
            this.PlayManager_OnPlayStatusChanged(null, PlayerMainVM.PlayManager.Status);

            PlayerMainVM.PlayManager.OnPlayProgressChanged += F_playManager_OnPlayProgressChanged;
            PlayerMainVM.PlayManager.OnPlayStatusChanged += PlayManager_OnPlayStatusChanged;

            // The switch into full screen waits for the window to load instead of running in the
            // constructor.
            this.Loaded += FullScreenForm_Load;

            //鼠标按下事件，用于对进度条的点击
            pBarPro.AddHandler(Slider.MouseDownEvent, new MouseButtonEventHandler(pBarPro_MouseDown), true);

            // Logs how many milliseconds construction took.
            f_loger.Log(LogType.Info, string.Format("During main interface initialization,FullScreenForm：{0}", sw.ElapsedMilliseconds), null);
        }

        private void FullScreenForm_Load(object sender, EventArgs e)
        {
            
            // Runs on a pool thread; ResetDisplay marshals onto playPanel's thread itself, so the
            // Loaded handler returns at once.
            System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
            {
                ResetDisplay(true);
            }));
        }

        /// <summary>
        /// 全屏鼠标显形控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void F_mouseCheck_Timer_Tick(object sender, EventArgs e)
        {
            // Fires only when the pointer moved since the last 200 ms check and the show is not
            // blocked; the new position is stored so a resting pointer triggers nothing more.
            if (f_point != System.Windows.Input.Mouse.GetPosition(this) && !timerShowStop)
            {
                f_show = true;

                // The animation timer may have stopped at the bottom, so it is restarted for the
                // rise.
                if (!f_animation_timer.Enabled)
                {
                    f_animation_timer.Start();
                }

                f_point = System.Windows.Input.Mouse.GetPosition(this);
            }
        }

        /// <summary>
        /// 定时运动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (f_show)//从下到上
            {
                // Raises the bar one unit per tick; e.g. with topMove at 0, the rise from -80
                // takes 80 ticks.
                if (gbPlayMove != topMove)
                {
                    gbPlayMove++;
                    GdPlay.Margin = new Thickness(0, 0, 0, gbPlayMove);
                }
                else
                {
                    // Ending the show phase sends the next tick into the hide branch, which starts
                    // lowering the bar at once unless the pointer is over it.
                    f_show = false;
                }
            }
            else//从上到下
            {
                if (!isMouseMove)
                {
                    if (gbPlayMove != BottomMove)
                    {
                        gbPlayMove--;
                        GdPlay.Margin = new Thickness(0, 0, 0, gbPlayMove);
                    }
                    else
                    {
                        // At the bottom the timer idles until the mouse check or a mouse leave
                        // starts it again.
                        f_animation_timer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Tells the player to switch its output into (true) or out of (false) the embedded panel,
        /// using the panel's native handle and size and the current frame as the start position.
        /// </summary>
        private void ResetDisplay(bool fullScreen)
        {
            if (this.playPanel != null)
            {
                // Control.Invoke runs the body on playPanel's thread and blocks a pool caller
                // until it finishes; called from the UI thread, as in Window_Closing, it runs
                // directly.
                this.playPanel.Invoke(new Action(() =>
                {
                    if (PlayerMainVM.PlayManager != null)
                    {
                        FullScreenInstruction setting = new FullScreenInstruction();
                        setting.FullScreen = fullScreen;
                        setting.Profile = "atsc_450p_25";
                        // The panel's native window handle tells the player where to render.
                        setting.WindowID = (int)this.playPanel.Handle;
                        setting.Width = this.playPanel.Width;
                        setting.Height = this.playPanel.Height;
                        setting.Position = PlayerMainVM.PlayManager.CurrentFrameNo;
                        string command = CommandBuilder.BuildCommand(MovieCommand.PRE_FULL_SCREEN, setting);
                        // A failed command is only logged; the resume check below still runs.
                        if (!PlayerMainVM.ClientProxy.PlayControl(command))
                        {
                            f_loger.Log(LogType.Error, "Reset display error", null);

                        }
                        // When playback was running, it goes on from the current frame after the
                        // display switch.
                        if (PlayerMainVM.PlayManager.Status == PlayStatus.play)
                        {
                            bool result = PlayerMainVM.PlayManager.Play(PlayerMainVM.PlayManager.CurrentFrameNo);
                            f_loger.Log(LogType.Info, string.Format("PRE_FULL_SCREEN command {0} set play status result {1}", fullScreen, result), null);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 进度条的值已改变
        /// </summary>
        public int RealTimePro
        {
            get
            {
                return f_realTime;
            }
            set
            {
                // Only the backing field is guarded; the slider value is written on every set,
                // even when unchanged.
                if (value != f_realTime)
                {
                    f_realTime = value;
                }

                //更新播放指针锁定位置
                pBarPro.Value = value;
            }
        }

        void F_playManager_OnPlayProgressChanged(object sender, PlayProgressInfo e)
        {
            // Progress events are handled on the UI thread via Post, so the bar and labels update
            // without cross-thread access.
            this.f_synContext.Post((object p) =>
            {
                ///5.1刷新进度条
                if (pBarPro.Maximum != e.TotalFrameNo)
                {
                    pBarPro.Maximum = e.TotalFrameNo;
                }

                string curTimeStr = e.CurrentTimeStr;
                string totalTimeStr = e.TotalTimeStr;
                // A total of one hundredth of a second is displayed as zero.
                if (totalTimeStr == "00:00:00.01")
                {
                    totalTimeStr = "00:00:00.00";
                }

                // At an empty or zero current time there is no earlier frame, so the
                // previous-frame button is disabled.
                if (curTimeStr == "" ||
                    curTimeStr == "00:00:00.00")
                {
                    this.BtnOn.IsEnabled = false;
                }
                else
                {
                    if (this.BtnOn.IsEnabled == false)
                    {
                        this.BtnOn.IsEnabled = true;
                    }
                }

                // When both strings are empty, the labels and the bar keep their previous values.
                if (totalTimeStr == "" && curTimeStr == "")
                {
                    //Do nothing
                }
                else
                {
                    // With no frames the bar is reset to 0 while the texts are still shown.
                    if (e.TotalFrameNo == 0)
                    {
                        this.tbCurrentTimeStr.Text = curTimeStr;
                        this.tbTotalTimeStr.Text = totalTimeStr;
                        this.RealTimePro = 0;
                    }
                    else
                    {
                        this.RealTimePro = e.CurrentFrameNo;
                        try
                        {
                            this.tbCurrentTimeStr.Text = curTimeStr;
                            this.tbTotalTimeStr.Text = totalTimeStr;
                        }
                        catch (Exception ee)
                        {
                            System.Console.WriteLine(ee.Message);
                        }
                    }
                }

            }, null);
        }

        void PlayManager_OnPlayStatusChanged(object sender, PlayStatus e)
        {
            this.f_synContext.Post((object state) =>
            {
                switch (e)
                {
                    case PlayStatus.play:
                        this.BtnStop.Visibility = Visibility.Visible;
                        this.BtnPlay.Visibility = Visibility.Collapsed;
                        break;
                    case PlayStatus.pause:
                        this.BtnStop.Visibility = Visibility.Collapsed;
                        this.BtnPlay.Visibility = Visibility.Visible;
                        break;
                    // An unknown status is treated like pause, offering Play; CmdPlay then plays
                    // from the current frame.
                    case PlayStatus.unknown:
                        this.BtnStop.Visibility = Visibility.Collapsed;
                        this.BtnPlay.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }, null);
        }

        /// <summary>
        /// Copies the main player's state into this window before it is shown: times, volume,
        /// unmute fallback and progress bar range and position.
        /// </summary>
        public void SyncCurrentTime(string currentTime, string totalTime, double volume, int mainoldVolum, Slider prgressBar)
        {
            tbCurrentTimeStr.Text = currentTime;
            tbTotalTimeStr.Text = totalTime;
            sliderVolum.Value = volume;
            this.mainoldVolum = mainoldVolum;
            // Called directly because setting Value raises ValueChanged only when it actually
            // changes, and the volume and mute buttons must be applied either way.
            sliderVolum_ValueChanged(null, null);
            pBarPro.Maximum = prgressBar.Maximum;
            pBarPro.Value = prgressBar.Value;
            // The value is truncated first, so e.g. 0.7 gives 0 and leaves the previous-frame
            // button disabled.
            BtnOn.IsEnabled = (int)prgressBar.Value > 0;
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnShutDown_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Swaps the buttons at once, then toggles playback on a pool thread; BtnStop stays
        /// disabled until the command returns, so a quick second click cannot send a toggle in
        /// between.
        /// </summary>
        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            this.BtnStop.Visibility = Visibility.Visible;
            this.BtnPlay.Visibility = Visibility.Collapsed;
            this.BtnStop.IsEnabled = false;
            System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
            {
                this.CmdPlay();
            })).ContinueWith(t =>
            {
                // The continuation runs on a pool thread, so re-enabling goes through the button's
                // dispatcher.
                BtnStop.Dispatcher.Invoke(new Action(() =>
                {
                    BtnStop.IsEnabled = true;
                }));
            });
            
        }

        /// <summary>
        /// Mirrors BtnPlay_Click; both call CmdPlay, which picks pause or play from the current
        /// status.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            this.BtnStop.Visibility = Visibility.Collapsed;
            this.BtnPlay.Visibility = Visibility.Visible;
            this.BtnPlay.IsEnabled = false;
            System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
            {
                this.CmdPlay();
            })).ContinueWith(t =>
            {
                BtnPlay.Dispatcher.Invoke(new Action(() =>
                {
                    BtnPlay.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        ///  在全屏运行过程中，恢复到上一帧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOn_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while Back runs on a pool thread, so repeated clicks do not queue.
            this.BtnOn.IsEnabled = false;

            var task = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
            {
                PlayerMainVM.PlayManager.Back();
            }));
            task.ContinueWith(t =>
            {
                BtnOn.Dispatcher.Invoke(new Action(() =>
                {
                    // Re-enabled only if playback is not at frame 0, because there is no earlier
                    // frame to step to.
                    if (PlayerMainVM.PlayManager.CurrentFrameNo != 0)
                    {
                        this.BtnOn.IsEnabled = true;
                    }
                }));
            });
        }

        /// <summary>
        /// 在全屏运行过程中，恢复到下一帧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while Next runs on a pool thread; unlike BtnOn, it is always re-enabled
            // afterward.
            BtnNext.IsEnabled = false;
            var task = System.Threading.Tasks.Task.Factory.StartNew(new Action(() => {
                PlayerMainVM.PlayManager.Next();
            }));
            task.ContinueWith(t =>
            {
                BtnNext.Dispatcher.Invoke(new Action(() =>
                {
                    BtnNext.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRST_Click(object sender, RoutedEventArgs e)
        {
            // Runs synchronously on the UI thread, unlike the play and step buttons.
            PlayerMainVM.PlayManager.Stop();
        }


        /// <summary>
        /// 开启静音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnVoice_Click(object sender, RoutedEventArgs e)
        {
            BtnVoice.Visibility = Visibility.Collapsed;
            BtnSilence.Visibility = Visibility.Visible;
            // Saves the level for unmuting; setting the slider to 0 raises ValueChanged, which
            // sends volume 0 to the player.
            oldsliderVolum = (int)sliderVolum.Value;
            sliderVolum.Value = 00;
        }
        /// <summary>
        /// 关闭静音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSilence_Click(object sender, RoutedEventArgs e)
        {
            BtnVoice.Visibility = Visibility.Visible;
            BtnSilence.Visibility = Visibility.Collapsed;
            // A saved level of 0, e.g. when no mute click saved a level yet, falls back to
            // mainoldVolum (10 unless SyncCurrentTime changed it).
            if(oldsliderVolum == 0)
            {
                sliderVolum.Value = mainoldVolum;
                return;
            }
            sliderVolum.Value = oldsliderVolum;
        }

        /// <summary>
        /// Converts the slider value to a fraction and sends it to the player; sender and e are not
        /// read, so SyncCurrentTime can pass null.
        /// </summary>
        private void sliderVolum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //调节音量大小
            var volume = sliderVolum.Value / 100;
            // E.g. a slider value of 35 sends 0.35.
            bool result = PlayerMainVM.PlayManager.SetVolume(volume);

            lblVolum.Content = this.sliderVolum.Value;
            // The mute buttons change only when the player accepted the volume, so they match what
            // the player reports.
            if (result && volume == 0)
            {
                BtnVoice.Visibility = Visibility.Collapsed;
                BtnSilence.Visibility = Visibility.Visible; ;
            }
            else if (result && volume > 0)
            {
                BtnVoice.Visibility = Visibility.Visible;
                BtnSilence.Visibility = Visibility.Collapsed;
            }
        }


        private void pBarPro_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// 快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keys act synchronously on the UI thread; the play and pause buttons follow through
            // the status event instead of being swapped here.
            switch (e.Key)
            {
                case Key.Escape:
                    this.Close();
                    break;

                case Key.Space:
                    // Focus moves to BtnPlay before the toggle.
                    this.BtnPlay.Focus();
                    this.CmdPlay();
                    break;

                case Key.Left:
                    PlayerMainVM.PlayManager.Back();
                    break;

                case Key.Right:
                    PlayerMainVM.PlayManager.Next();
                    break;

                case Key.Return:
                    PlayerMainVM.PlayManager.Stop();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles playback from the current status: play pauses, while pause and unknown resume at
        /// the current frame; any other status is ignored.
        /// </summary>
        private void CmdPlay()
        {
            switch (PlayerMainVM.PlayManager.Status)
            {
                case PlayStatus.play:
                    PlayerMainVM.PlayManager.Pause();
                    break;

                case PlayStatus.pause:
                    PlayerMainVM.PlayManager.Play(PlayerMainVM.PlayManager.CurrentFrameNo);
                    break;

                case PlayStatus.unknown:
                    PlayerMainVM.PlayManager.Play(PlayerMainVM.PlayManager.CurrentFrameNo);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 关闭全屏
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs however the window closes (its buttons, Esc, a panel click or the system close).
            // Unsubscribes first so that events still arriving do not post to a closed window.
            // ResetDisplay(false) then returns the player from full screen before the window
            // closes.
            PlayerMainVM.PlayManager.OnPlayProgressChanged -= new EventHandler<PlayProgressInfo>(F_playManager_OnPlayProgressChanged);
            PlayerMainVM.PlayManager.OnPlayStatusChanged -= new EventHandler<PlayStatus>(PlayManager_OnPlayStatusChanged);
            ResetDisplay(false);
        }

        public delegate void dgCloseFull(double volume);
        /// <summary>
        /// Raised once from Window_Closed with the slider volume, so the main window can adopt the
        /// level chosen here.
        /// </summary>
        public event dgCloseFull CloseFull;
        private void playPanel_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {       
            // Window_Closed hands the current slider volume to the subscriber.
            this.Close();
        }

        private void playPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }


        private void GdPlay_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Marks the pointer as over the bar; outside a show phase the timer stops, freezing
            // the bar where it is.
            isMouseMove = true;
            if (!f_show)
            {
                f_animation_timer.Stop();
            }
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving restarts the timer and clears both flags, so the bar slides back down.
            f_animation_timer.Start();
            isMouseMove = false;
            timerShowStop = false;
        }
        private void pBarPro_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void GdPlay_MouseMove_1(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Stops the slide while the pointer moves over the bar, leaving it in place.
            f_animation_timer.Stop();
        }

        private void GdPlay_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            f_animation_timer.Stop();
        }

        private void pBarPro_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (PlayerMainVM.PlayManager == null)
            {
                return;
            }
            // Seeks only while dragging with the left button held, to the value the slider already
            // moved to.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            int seek = (int)(pBarPro.Value);
            PlayerMainVM.PlayManager.Seek(seek, MovieCommand.SEEK_FULL_SCREEN);
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposing stops both timers, so no tick touches the closed window.
            f_animation_timer.Dispose();
            f_mouseCheck_timer.Dispose();
            if (CloseFull != null)
            {
                // The event has no subscriber check beyond null, so it is raised only if some
                // handler was attached.
                CloseFull(sliderVolum.Value);
            }
        }

        private void pBarPro_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void pBarPro_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (PlayerMainVM.PlayManager == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            int seek = (int)(pBarPro.Value);
            // Skips the seek when the player is already at that frame, so repeated moves over the
            // same value send no commands.
            if (PlayerMainVM.PlayManager.CurrentFrameNo != seek)
            {
                PlayerMainVM.PlayManager.Seek(seek, MovieCommand.SEEK_FULL_SCREEN);
            }
        }

        private void sldProgress_DragCompleted(object sender, RoutedEventArgs e)
        {
            int seek = (int)(pBarPro.Value);
            // Seeks to the final value once the thumb drag ends.
            PlayerMainVM.PlayManager.Seek(seek, MovieCommand.SEEK_FULL_SCREEN);
        }
    }
}
