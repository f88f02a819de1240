/*
 * Wraps the MediaElement mePlayer with a play/pause toggle, a stop command, a seek slider, a
 * volume slider and time labels. On load, if MediaPlayerSource is set, the media is opened by a
 * Play followed at once by Pause, and a 100 ms DispatcherTimer starts mirroring the playback
 * position onto the progress slider. IsUserDraggingSlider keeps the timer from overriding a drag,
 * and the drag's value is applied as a seek only when the drag ends. IsPlayClicked records that
 * playback has started once, which gates the stop command and the pause handling. A second command
 * passes the source path to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.CodeDom.Compiler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using System.Windows.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for UCMediaPlayer.xaml
    /// </summary>
    public partial class UCMediaPlayer : PcmUserControl
    {
        /// <summary>
        /// Set by the first play that has a source and never cleared here.
        /// </summary>
        private bool IsPlayClicked;
        /// <summary>
        /// True from DragStarted to DragCompleted.
        /// </summary>
        private bool IsUserDraggingSlider;
        /// <summary>
        /// Assigned only in UserControlLoaded, and only when a source is set.
        /// </summary>
        private DispatcherTimer PositionTimer;
        private string _MediaPlayerSource;

        /// <summary>
        /// Media Player source path
        /// </summary>
        public string MediaPlayerSource
        {
            get { return _MediaPlayerSource; }
            set { _MediaPlayerSource = value; }
        }

        public UCMediaPlayer()
        {
            InitializeComponent();
        }

        void PositionTimer_Tick(object sender, EventArgs e)
        {
            // Waits until a duration is known, then resets the range on each tick; a 90 s clip at
            // 30.5 s gives Maximum 90 and Value 30.5.
            if ((mePlayer.Source != null) && (mePlayer.NaturalDuration.HasTimeSpan) && (!IsUserDraggingSlider))
            {
                sliProgress.Minimum = 0;
                sliProgress.Maximum = mePlayer.NaturalDuration.TimeSpan.TotalSeconds;
                sliProgress.Value = mePlayer.Position.TotalSeconds;
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Process.Start with a path opens it in whatever the shell associates with it.
            if (MediaPlayerSource != null)
                System.Diagnostics.Process.Start(MediaPlayerSource);
        }

        private void CommandBinding_CanExecutePlayer(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsPlayClicked;
        }

        /// <summary>
        /// Unchecking the toggle runs tglButton_Unchecked, which restores the play icon once
        /// playback has started; then the position rewinds to zero.
        /// </summary>
        private void CommandBinding_ExecutedPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            mePlayer.Stop();
            tglButton.IsChecked = false;
            mePlayer.Position = new TimeSpan(0, 0, 0);
        }

        private void sliProgress_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            IsUserDraggingSlider = true;
        }

        private void sliProgress_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            IsUserDraggingSlider = false;
            // The seek uses the slider value in seconds, taken once at the end of the drag.
            mePlayer.Position = TimeSpan.FromSeconds(sliProgress.Value);
        }

        private void sliProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // For example, a Value of 3725 shows as "01:02:05".
            lblProgressStatus.Text = TimeSpan.FromSeconds(sliProgress.Value).ToString(@"hh\:mm\:ss");
            if (mePlayer.NaturalDuration.HasTimeSpan)
                lblTotalLength.Text = TimeSpan.FromSeconds(mePlayer.NaturalDuration.TimeSpan.TotalSeconds).ToString(@"hh\:mm\:ss");
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            if (MediaPlayerSource != null)
            {
                mePlayer.Source = new Uri(MediaPlayerSource);
                // Play followed by Pause opens the media but leaves it paused, so NaturalDuration
                // can become known before the user presses play.
                mePlayer.Play();
                mePlayer.Pause();

                PositionTimer = new DispatcherTimer();
                PositionTimer.Interval = TimeSpan.FromSeconds(0.1);
                PositionTimer.Tick += PositionTimer_Tick;
                PositionTimer.Start();
            }
        }

        private void pbVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is passed to Volume unchanged, so the slider should span the
            // MediaElement range of 0 to 1.
            mePlayer.Volume = (sender as Slider).Value;
        }

        private void mePlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Any media failure hides the whole player border.
            mainBorder.Visibility = Visibility.Hidden;
        }

        private void tglButton_Checked(object sender, RoutedEventArgs e)
        {
            if (mePlayer != null)
            {
                // Without a source, checking the toggle neither plays nor sets IsPlayClicked.
                if (mePlayer.Source != null)
                {
                    btnImage.Source = new BitmapImage(new Uri(@"/Resources/Pause_icon.png", UriKind.Relative));
                    mePlayer.Play();
                    IsPlayClicked = true;
                }
            }
        }

        private void tglButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Before the first real play, unchecking changes nothing.
            if (IsPlayClicked)
            {
                btnImage.Source = new BitmapImage(new Uri(@"/Resources/PlayIcon.png", UriKind.Relative));
                mePlayer.Pause();
            }
        }

        private void mePlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Reuses the stop handler with null args; that handler never reads its arguments.
            CommandBinding_ExecutedPlayer(sender, null);
        }
    }
}
