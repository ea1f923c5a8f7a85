/*
 * Dialog for editing an audio clip's out time, fade-in, fade-out and volume. The constructor that
 * takes an AudioClipContent loads the clip's duration, out frame and any volumefadein,
 * volumefadeout and volume effects into the time box and three sliders, turning frame numbers into
 * seconds at 25 per second. BtnOK_Click turns the entered time and slider values back into frame
 * numbers and a gain string, stores them in Out, FadeIn, FadeOut and Volume for the caller to
 * read, and sets DialogResult. The parameterless constructor instead sets the main window as owner
 * and resets the time to zero on load.
 */
using MovieMaker.Models.JsonModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WelteTra.Modules.MusicSetModule
{
    /// <summary>
    /// Interaction logic for MusicSetView.xaml
    /// </summary>
    public partial class MusicSetView : Window
    {
        /// <summary>
        /// Clip length in whole seconds, taken from the "HH:MM:SS" duration.
        /// </summary>
        public int MaxTime { get; set; }

        public int FadeIn { get; private set; }

        public int FadeOut { get; private set; }

        /// <summary>
        /// Out, FadeIn and FadeOut are frame numbers, set only when OK is accepted.
        /// </summary>
        public int Out { get; private set; }

        public VolumeProperty Volume { get; private set; }

        public MusicSetView()
        {
            InitializeComponent();
            // Only this constructor sets Owner and hooks Loaded, so the reset in
            // MusicSetView_Loaded does not run for a view built from a clip.
            this.Owner = Application.Current.MainWindow;
            this.Loaded += MusicSetView_Loaded;
        }

        public MusicSetView(AudioClipContent audioClipData)
        {
            InitializeComponent();
            this.Volume = new VolumeProperty();

            // Needs at least three colon-separated whole numbers, or indexing or int.Parse throws;
            // "00:01:30" gives MaxTime 90.
            var durations = audioClipData.ClipData.RawModel.Duration.Split(':');
            this.MaxTime = int.Parse(durations[0]) * 3600 + int.Parse(durations[1]) * 60 + int.Parse(durations[2]);

            var outVal = int.Parse(audioClipData.ClipData.Out);
            // Out is the clip's last frame, so 249 (250 frames) rounds up to 10 and is shown as "00:00:10".
            var outSeconds = (int)Math.Ceiling((outVal + 1) / 25.0);
            TimeSpan outTime = new TimeSpan(0, 0, outSeconds);
            this.pktime.Text = outTime.ToString();

            // 淡入
            var fadeInEffect = audioClipData.Effects.FirstOrDefault(a => a.Title.Equals("volumefadein", StringComparison.OrdinalIgnoreCase));
            if (fadeInEffect != null)
            {
                // The fade-in effect's Out frame becomes whole seconds, rounded down: frame 62
                // gives 2.
                this.pBarProIn.Value = (int)Math.Floor(int.Parse(fadeInEffect.Out) / 25.0);
            }

            // 淡出
            var fadeOutEffect = audioClipData.Effects.FirstOrDefault(a => a.Title.Equals("volumefadeout", StringComparison.OrdinalIgnoreCase));
            if (fadeOutEffect != null)
            {
                // Seconds from the fade-out start to the clip's out frame, rounded down: outVal
                // 249 and In 100 give (249 - 101) / 25 = 5.92, so 5.
                this.pBarProOut.Value = (int)Math.Floor((outVal - (int.Parse(fadeOutEffect.In) + 1)) / 25.0);
            }

            // 音量
            var volumeEffect = audioClipData.Effects.FirstOrDefault(a => a.Title.Equals("volume", StringComparison.OrdinalIgnoreCase));
            if (volumeEffect != null)
            {
                // A gain of "0.8" shows as 80 on the slider; with no volume effect the slider
                // shows 100.
                var volume = (int)Math.Round(double.Parse(volumeEffect.Property["gain"].ToString()) * 100);
                this.pBarProVolume.Value = volume;
            }
            else
            {
                this.pBarProVolume.Value = 100;
            }

        }

        private void MusicSetView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Volume = new VolumeProperty();
            pktime.Text = "00:00:00";

        }

        private void headerRow_MouseMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // The title row drags the window while the left button is held; the empty
                    // catch swallows any exception DragMove throws.
                    base.DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void btn_Min_Click(object sender, MouseButtonEventArgs e)
        {
            base.WindowState = WindowState.Minimized;
        }

        private void btn_Close_Click(object sender, MouseButtonEventArgs e)
        {
            base.Close();

        }
        private void pBarProVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lblVolume.Content = pBarProVolume.Value;
        }

        private void pBarProOut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lblout.Content = pBarProOut.Value + "s";
        }

        private void pBarProIn_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lblin.Content = pBarProIn.Value + "s";
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DateTime result;
            // If the text is not a valid time, the method returns without setting DialogResult, so
            // the dialog stays open and the outputs keep their old values.
            if (!DateTime.TryParse(this.pktime.Text, out result))
            {
                return;
            }
            // Only the time of day counts, so 00:00:10 gives Out 249, the last of 250 frames.
            Out = (int)(TimeConverter(result) * 25.0) - 1;


            // Slider seconds to frames: 3 gives 75.
            FadeIn = (int)(this.pBarProIn.Value * 25);

            // With Out 249 and the fade-out slider at 5, FadeOut is 249 - 125 = 124.
            FadeOut = Out - (int)(this.pBarProOut.Value * 25);


            // Slider 80 is stored as gain "0.8".
            this.Volume.Gain = (this.pBarProVolume.Value / 100.0).ToString();
            this.DialogResult = true;
        }

        private int TimeConverter(DateTime time)
        {
            // Only the time of day is counted; the date part of the parsed value is ignored.
            return time.Hour * 60 * 60 + time.Minute * 60 + time.Second;
        }

        private void pktime_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
