/*
 * A page that drives videoCaptureControl1: it lists devices and formats on load, starts and stops
 * capture, and pushes text, image and scrolling-text overlays onto the video. One shared
 * ColorsDialog serves four colour buttons. Each button sets the flags bIsSetTextColor,
 * _bSetTextColor and _bSetScrTextColor, and clrDialog_Closed reads those flags to pick which of
 * four colours to replace and which overlay to redraw. Snapshots can be saved to a JPEG file or
 * shown in image1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace OverlayTextImage
{
    public partial class MainPage : UserControl
    {
        private Color colorText;
        /// <summary>
        /// _bSetTextColor picks text (true) or shadow (false) for the fixed-text overlay, and
        /// _bSetScrTextColor does the same for the scrolling text; which one is read depends on
        /// bIsSetTextColor.
        /// </summary>
        private Boolean _bSetTextColor;
        private Boolean _bSetScrTextColor;
        private Color _TextColor;
        private Color _ShadowColor;

        private Color _ScrTextColor;
        private Color _ScrShadowColor;
        /// <summary>
        /// Created once and reused, with its Closed handler attached once in the constructor; its
        /// sliders are not reset between openings.
        /// </summary>
        private ColorsDialog clrDialog = new ColorsDialog();
        public MainPage()
        {
            InitializeComponent();
            // Defaults: white text with a black shadow for the fixed overlay, red with a black
            // shadow for the scrolling text.
            _TextColor = Color.FromArgb(255, 255, 255, 255);
            _ShadowColor = Color.FromArgb(255, 0, 0, 0);

            _ScrTextColor = Color.FromArgb(255, 255, 0, 0);
            _ScrShadowColor = Color.FromArgb(255, 0, 0, 0);
            radioButton1.IsChecked = true;
            this.clrDialog.Closed += new EventHandler(this.clrDialog_Closed);
        }
        /// <summary>
        /// When true, the next accepted dialog colour goes to the fixed-text colours and that
        /// overlay is redrawn; when false, it goes to the scrolling-text colours.
        /// </summary>
        bool bIsSetTextColor = false;
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Items are added in index order, so a combo box position is the same index later
            // passed to SetVideoDevice or SetVideoFormat.
            int devicecount = videoCaptureControl1.GetVideoDeviceCount();
            for (int i = 0; i < devicecount; i++)
            {
                comboBox1.Items.Add(videoCaptureControl1.GetVideoDeviceName(i));
            }
            if (comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
            }
            int audiodevicecount = videoCaptureControl1.GetAudioDeviceCount();
            for (int i = 0; i < audiodevicecount; i++)
            {
                comboBox2.Items.Add(videoCaptureControl1.GetAudioDeviceName(i));
            }
            if (comboBox2.Items.Count > 0)
            {
                comboBox2.SelectedIndex = 0;
            }
            int videoformatcount = videoCaptureControl1.GetVideoFormatCount();
            for (int i = 0; i < videoformatcount; i++)
            {
                comboBox3.Items.Add(videoCaptureControl1.GetVideoFormatName(i));
            }
            if (comboBox3.Items.Count > 0)
            {
                comboBox3.SelectedIndex = 0;
            }
            // Entry order is the index handed to the control: style 0 Normal, 1 Snake, 2 Jump;
            // direction 0 Left, 1 Right; motion 0 Zoom, 1 Swing.
            cboScrollingStyle.Items.Add("Normal Style");
            cboScrollingStyle.Items.Add("Snake Style");
            cboScrollingStyle.Items.Add("Jump Style");
            cboScrollingStyle.SelectedIndex = 0;

            cboscrolldir.Items.Add("Left");
            cboscrolldir.Items.Add("Right");
            cboscrolldir.SelectedIndex = 0;
            cbomotionstyle.Items.Add("Zoom");
            cbomotionstyle.Items.Add("Swing");
            cbomotionstyle.SelectedIndex = 0;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when no video device was listed, so capture is only started with
            // a device chosen.
            if (comboBox1.SelectedIndex >= 0)
            {
                videoCaptureControl1.SetVideoDevice(comboBox1.SelectedIndex);
                videoCaptureControl1.Start();
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            videoCaptureControl1.UseEffect = false;
            videoCaptureControl1.Stop();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            MyDrawText();
        }

        private void MyDrawText()
        {
            // Convert.ToInt16 throws on non-numeric position text or values outside -32768..32767.
            // The font is fixed at Arial 30.
            videoCaptureControl1.SetText(textBox1.Text, Convert.ToInt16(txtTextLeft.Text), Convert.ToInt16(txtTextTop.Text), "Arial", 30, true, false, false, _TextColor, _ShadowColor);
        }
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // The image is a resource inside the OverlayTextImage assembly, drawn at 200 by 200,
            // with textBox2 supplying the last, double argument.
            BitmapImage mybitmapimage = new BitmapImage(new Uri("/OverlayTextImage;component/Koalatest.jpg", UriKind.Relative));
            videoCaptureControl1.SetImage(mybitmapimage, Convert.ToInt16(txtLeft.Text), Convert.ToInt16(txtTop.Text), 200, 200, Convert.ToDouble(textBox2.Text));

        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {
            DrawScrollingText();
        }

        private void button7_Click(object sender, RoutedEventArgs e)
        {
            BitmapImage mybitmapimage = new BitmapImage(new Uri("/OverlayTextImage;component/Koalatest.jpg", UriKind.Relative));
            // Same image, placement and last argument as the static overlay, plus the motion index
            // from cbomotionstyle.
            videoCaptureControl1.SetFxImage(cbomotionstyle.SelectedIndex, mybitmapimage, Convert.ToInt16(txtLeft.Text), Convert.ToInt16(txtTop.Text), 200, 200, Convert.ToDouble(textBox2.Text));
        }

        private void comboBox3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            videoCaptureControl1.SetVideoFormat(comboBox3.SelectedIndex);
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            videoCaptureControl1.SetVideoDevice(comboBox1.SelectedIndex);
        }

        private void button8_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "JPEG File(*.jpg)|*.jpg";

            // ShowDialog returns true only when a file was chosen; the finally block closes the
            // stream even if Snapshot throws.
            if (saveFileDialog1.ShowDialog() == true)
            {
                System.IO.Stream fileStream = saveFileDialog1.OpenFile();
                try
                {
                    videoCaptureControl1.Snapshot(fileStream);
                }
                finally
                {
                    fileStream.Close();
                }
            }
        }

        private void button9_Click(object sender, RoutedEventArgs e)
        {
            // ChildWindow.Show does not block, so flags only need setting before the user presses
            // OK; setting them after Show, as the other colour buttons do, works too.
            bIsSetTextColor = true;
            clrDialog.Show();
            _bSetTextColor = true;
        }

        private void clrDialog_Closed(object sender, EventArgs args)
        {
            // Closed fires however the dialog is closed; only OK sets DialogResult true, and any
            // other close (the close button, CTRL+SHIFT+F4) leaves the colours as they were.
            if (clrDialog.DialogResult != true)
            {
                return;
            }
            // For example, button10 leaves bIsSetTextColor true and _bSetTextColor false, so the
            // chosen colour becomes _ShadowColor and the fixed text is redrawn.
            if (bIsSetTextColor == true)
            {
                if (_bSetTextColor == true)
                    _TextColor = clrDialog.GetCurColor();
                else
                    _ShadowColor = clrDialog.GetCurColor();
                MyDrawText();
            }
            else
            {
                // Here button11 (flag true) replaces the scrolling text colour and button12
                // (false) its shadow.
                if (_bSetScrTextColor == true)
                    _ScrTextColor = clrDialog.GetCurColor();
                else
                    _ScrShadowColor = clrDialog.GetCurColor();
                DrawScrollingText();
            }
        }

        private void DrawScrollingText()
        {
            // Style and direction are the combo box positions; the font is fixed at Arial 22.
            videoCaptureControl1.SetScrollingText(cboScrollingStyle.SelectedIndex, txtScrollingText.Text, cboscrolldir.SelectedIndex, "Arial", 22, true, false, false, _ScrTextColor, _ScrShadowColor);
        }

        private void button10_Click(object sender, RoutedEventArgs e)
        {
            clrDialog.Show();
            bIsSetTextColor = true;
            _bSetTextColor = false;
        }

        private void button11_Click(object sender, RoutedEventArgs e)
        {
            clrDialog.Show();
            bIsSetTextColor = false;
            _bSetScrTextColor = true;
        }

        private void button12_Click(object sender, RoutedEventArgs e)
        {
            clrDialog.Show();
            _bSetScrTextColor = false;
            bIsSetTextColor = false;
        }

        private void button13_Click(object sender, RoutedEventArgs e)
        {
            // Shows the snapshot in image1 instead of writing it to a file.
            image1.Source = videoCaptureControl1.SnapshotToBitmap();
        }

        private void cboScrollingStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing style or direction redraws the scrolling text straight away with the
            // current colours.
            DrawScrollingText();
        }

        private void cboscrolldir_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DrawScrollingText();
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            // radioButton1 selects position 0 and radioButton2 position 1; the constructor checks
            // radioButton1.
            videoCaptureControl1.ScrollingTextPos = 0;
        }

        private void radioButton2_Checked_1(object sender, RoutedEventArgs e)
        {
            videoCaptureControl1.ScrollingTextPos = 1;
        }
    }
}
