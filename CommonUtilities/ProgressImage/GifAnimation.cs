using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CommonUtilities.ProgressImage
{
    /// <summary>
    /// Plays the frames of the wait animation (wait.gif, built into this assembly) in an Image.
    /// </summary>
    public class GifAnimation
    {
        private static readonly Uri WaitGifUri =
            new Uri("pack://application:,,,/CommonUtilities;component/ProgressImage/wait.gif", UriKind.Absolute);

        // Time each frame is shown.
        private static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(100);

        private Image _image;
        private BitmapFrame[] _frames;
        private int _currentFrame;
        private DispatcherTimer _timer;

        /// <summary>
        /// Shows the first frame in image; Start and Stop then play the animation there.
        /// </summary>
        public void SetImage(Image image)
        {
            if (_frames == null)
            {
                var decoder = new GifBitmapDecoder(WaitGifUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                _frames = new BitmapFrame[decoder.Frames.Count];
                decoder.Frames.CopyTo(_frames, 0);
            }
            _image = image;
            _currentFrame = 0;
            _image.Source = _frames[0];
        }

        /// <summary>
        /// Advances the frames, on the image's thread, until Stop.
        /// </summary>
        public void Start()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer(FrameInterval, DispatcherPriority.Render, NextFrame, _image.Dispatcher);
            }
            _timer.Start();
        }

        /// <summary>
        /// Leaves the current frame shown.
        /// </summary>
        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void NextFrame(object sender, EventArgs e)
        {
            _currentFrame = (_currentFrame + 1) % _frames.Length;
            _image.Source = _frames[_currentFrame];
        }
    }
}
