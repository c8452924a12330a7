// Stands in for the outside capture control that MainPage places (videoCaptureControl1), which
// can't be had here. It holds only the members that MainPage calls. The camera is reached through
// Silverlight's own capture API and shown through a VideoBrush; the texts and pictures are elements
// drawn over it, and a snapshot is a rendering of the whole control.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Viscomsoft.Silverlight.VideoCapture
{
    public class VideoCaptureControl : UserControl
    {
        // How far a shadow lies down and to the right of its text.
        private const double ShadowOffset = 2;
        // Scrolling text runs at this many pixels a second; Jump style moves once every JumpSeconds,
        // and Snake style waves SnakeHeight pixels up and down every SnakeSeconds.
        private const double ScrollingSpeed = 80;
        private const double JumpSeconds = 0.5;
        private const double SnakeHeight = 6;
        private const double SnakeSeconds = 0.5;

        private Canvas _Canvas = new Canvas();
        private CaptureSource _CaptureSource = new CaptureSource();
        private ReadOnlyCollection<VideoCaptureDevice> _VideoDevices = CaptureDeviceConfiguration.GetAvailableVideoCaptureDevices();
        private VideoCaptureDevice _VideoDevice;
        private Image _Image = new Image();
        private Image _FxImage = new Image();
        private Canvas _Text = NewTextGroup();
        private Canvas _ScrollingText = NewTextGroup();
        private TranslateTransform _ScrollingMove = new TranslateTransform();
        private Storyboard _FxMotion = new Storyboard();
        private Storyboard _ScrollingMotion = new Storyboard();
        private int _ScrollingTextPos;

        public VideoCaptureControl()
        {
            VideoBrush videoBrush = new VideoBrush();
            videoBrush.SetSource(_CaptureSource);
            videoBrush.Stretch = Stretch.Fill;
            _Canvas.Background = videoBrush;
            _ScrollingText.RenderTransform = _ScrollingMove;
            _Canvas.Children.Add(_Image);
            _Canvas.Children.Add(_FxImage);
            _Canvas.Children.Add(_Text);
            _Canvas.Children.Add(_ScrollingText);
            this.Content = _Canvas;
            this.SizeChanged += new SizeChangedEventHandler(this.VideoCaptureControl_SizeChanged);
        }

        private void VideoCaptureControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the video, texts and pictures inside the control.
            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
            _Canvas.Clip = clip;
        }

        public int GetVideoDeviceCount()
        {
            return _VideoDevices.Count;
        }

        public string GetVideoDeviceName(int index)
        {
            return _VideoDevices[index].FriendlyName;
        }

        public int GetAudioDeviceCount()
        {
            return CaptureDeviceConfiguration.GetAvailableAudioCaptureDevices().Count;
        }

        public string GetAudioDeviceName(int index)
        {
            return CaptureDeviceConfiguration.GetAvailableAudioCaptureDevices()[index].FriendlyName;
        }

        public void SetVideoDevice(int index)
        {
            // An index outside the list (MainPage passes -1 when it is empty) selects nothing.
            if (index >= 0 && index < _VideoDevices.Count)
            {
                _VideoDevice = _VideoDevices[index];
            }
        }

        public int GetVideoFormatCount()
        {
            return _VideoDevice == null ? 0 : _VideoDevice.SupportedFormats.Count;
        }

        public string GetVideoFormatName(int index)
        {
            VideoFormat format = _VideoDevice.SupportedFormats[index];
            return format.PixelWidth + " x " + format.PixelHeight + ", " + format.FramesPerSecond + " fps";
        }

        public void SetVideoFormat(int index)
        {
            // The format is kept by the device, so Start uses it through the device.
            if (index >= 0 && index < GetVideoFormatCount())
            {
                _VideoDevice.DesiredFormat = _VideoDevice.SupportedFormats[index];
            }
        }

        public void Start()
        {
            // RequestDeviceAccess asks the user only when it is called from a click, as Start is.
            if (CaptureDeviceConfiguration.AllowedDeviceAccess || CaptureDeviceConfiguration.RequestDeviceAccess())
            {
                // A CaptureSource takes a new device only while it is stopped.
                Stop();
                _CaptureSource.VideoCaptureDevice = _VideoDevice;
                _CaptureSource.Start();
            }
        }

        public void Stop()
        {
            if (_CaptureSource.State == CaptureState.Started)
            {
                _CaptureSource.Stop();
            }
        }

        public void SetText(string text, int left, int top, string fontName, int fontSize, bool bold, bool italic, bool underline, Color textColor, Color shadowColor)
        {
            SetTextGroup(_Text, text, fontName, fontSize, bold, italic, underline, textColor, shadowColor);
            Canvas.SetLeft(_Text, left);
            Canvas.SetTop(_Text, top);
        }

        public void SetImage(ImageSource bitmap, int left, int top, int width, int height, double opacity)
        {
            PlaceImage(_Image, bitmap, left, top, width, height, opacity);
        }

        public void SetFxImage(int motion, ImageSource bitmap, int left, int top, int width, int height, double opacity)
        {
            UseEffect = false;
            PlaceImage(_FxImage, bitmap, left, top, width, height, opacity);
            // Motion 0 zooms the picture about its middle, any other swings it to and fro.
            _FxImage.RenderTransformOrigin = new Point(0.5, 0.5);
            _FxMotion = new Storyboard();
            if (motion == 0)
            {
                ScaleTransform zoom = new ScaleTransform();
                _FxImage.RenderTransform = zoom;
                _FxMotion.Children.Add(NewRun(zoom, "ScaleX", 0.5, 1, 1, true));
                _FxMotion.Children.Add(NewRun(zoom, "ScaleY", 0.5, 1, 1, true));
            }
            else
            {
                RotateTransform swing = new RotateTransform();
                _FxImage.RenderTransform = swing;
                _FxMotion.Children.Add(NewRun(swing, "Angle", -20, 20, 1, true));
            }
            UseEffect = true;
        }

        /// <summary>
        /// True while the Fx picture moves; false stops the motion and takes the Fx picture away.
        /// </summary>
        public bool UseEffect
        {
            get
            {
                return _FxMotion.GetCurrentState() != ClockState.Stopped;
            }
            set
            {
                if (value)
                {
                    _FxImage.Visibility = Visibility.Visible;
                    _FxMotion.Begin();
                }
                else
                {
                    _FxMotion.Stop();
                    _FxImage.Visibility = Visibility.Collapsed;
                }
            }
        }

        public void SetScrollingText(int style, string text, int direction, string fontName, int fontSize, bool bold, bool italic, bool underline, Color textColor, Color shadowColor)
        {
            _ScrollingMotion.Stop();
            SetTextGroup(_ScrollingText, text, fontName, fontSize, bold, italic, underline, textColor, shadowColor);
            PlaceScrollingText();
            // The text runs from just outside one side to just outside the other: direction 1 from
            // left to right, any other value from right to left.
            double outside = -(((TextBlock)_ScrollingText.Children[0]).ActualWidth + ShadowOffset);
            double from = direction == 1 ? outside : this.Width;
            double to = direction == 1 ? this.Width : outside;
            double seconds = Math.Abs(to - from) / ScrollingSpeed;
            _ScrollingMotion = new Storyboard();
            if (style == 2)
            {
                // Jump: the text stands still, then jumps a step further.
                DoubleAnimationUsingKeyFrames jump = new DoubleAnimationUsingKeyFrames();
                int steps = (int)Math.Ceiling(seconds / JumpSeconds);
                for (int i = 0; i <= steps; i++)
                {
                    DiscreteDoubleKeyFrame step = new DiscreteDoubleKeyFrame();
                    step.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(i * JumpSeconds));
                    step.Value = from + (to - from) * i / steps;
                    jump.KeyFrames.Add(step);
                }
                _ScrollingMotion.Children.Add(RunForever(jump, _ScrollingMove, "X"));
            }
            else
            {
                _ScrollingMotion.Children.Add(NewRun(_ScrollingMove, "X", from, to, seconds, false));
            }
            if (style == 1)
            {
                // Snake: the text also waves up and down as it runs.
                _ScrollingMotion.Children.Add(NewRun(_ScrollingMove, "Y", -SnakeHeight, SnakeHeight, SnakeSeconds, true));
            }
            _ScrollingMotion.Begin();
        }

        /// <summary>
        /// 0 runs the scrolling text along the top of the control, 1 along the bottom.
        /// </summary>
        public int ScrollingTextPos
        {
            get
            {
                return _ScrollingTextPos;
            }
            set
            {
                _ScrollingTextPos = value;
                PlaceScrollingText();
            }
        }

        public WriteableBitmap SnapshotToBitmap()
        {
            return new WriteableBitmap(_Canvas, null);
        }

        public void Snapshot(Stream stream)
        {
            // Silverlight has no image encoder, so this stands in for one: it writes the picture as an
            // uncompressed 32-bit BMP, its rows from the top down. Each pixel, written as a
            // little-endian int, gives the blue, green, red and alpha bytes that BMP expects.
            WriteableBitmap bitmap = SnapshotToBitmap();
            int[] pixels = bitmap.Pixels;
            int pixelBytes = pixels.Length * 4;
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + pixelBytes);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(bitmap.PixelWidth);
            writer.Write(-bitmap.PixelHeight);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(pixelBytes);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            foreach (int pixel in pixels)
            {
                writer.Write(pixel);
            }
            writer.Flush();
        }

        private void PlaceScrollingText()
        {
            double height = ((TextBlock)_ScrollingText.Children[0]).ActualHeight + ShadowOffset;
            Canvas.SetTop(_ScrollingText, _ScrollingTextPos == 1 ? this.Height - height : 0);
        }

        private static Canvas NewTextGroup()
        {
            // The shadow comes first, so that the text is drawn over it.
            TextBlock shadow = new TextBlock();
            Canvas.SetLeft(shadow, ShadowOffset);
            Canvas.SetTop(shadow, ShadowOffset);
            Canvas group = new Canvas();
            group.Children.Add(shadow);
            group.Children.Add(new TextBlock());
            return group;
        }

        private static void SetTextGroup(Canvas group, string text, string fontName, int fontSize, bool bold, bool italic, bool underline, Color textColor, Color shadowColor)
        {
            for (int i = 0; i < 2; i++)
            {
                TextBlock block = (TextBlock)group.Children[i];
                block.Text = text;
                block.FontFamily = new FontFamily(fontName);
                block.FontSize = fontSize;
                block.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
                block.FontStyle = italic ? FontStyles.Italic : FontStyles.Normal;
                block.TextDecorations = underline ? TextDecorations.Underline : null;
                block.Foreground = new SolidColorBrush(i == 0 ? shadowColor : textColor);
            }
        }

        private static void PlaceImage(Image image, ImageSource bitmap, int left, int top, int width, int height, double opacity)
        {
            image.Source = bitmap;
            image.Stretch = Stretch.Fill;
            image.Width = width;
            image.Height = height;
            image.Opacity = opacity;
            Canvas.SetLeft(image, left);
            Canvas.SetTop(image, top);
        }

        private static Timeline NewRun(DependencyObject target, string property, double from, double to, double seconds, bool autoReverse)
        {
            DoubleAnimation run = new DoubleAnimation();
            run.From = from;
            run.To = to;
            run.Duration = new Duration(TimeSpan.FromSeconds(seconds));
            run.AutoReverse = autoReverse;
            return RunForever(run, target, property);
        }

        private static Timeline RunForever(Timeline timeline, DependencyObject target, string property)
        {
            timeline.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(timeline, target);
            Storyboard.SetTargetProperty(timeline, new PropertyPath(property));
            return timeline;
        }
    }
}
