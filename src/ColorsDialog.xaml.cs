/*
 * A child window that lets the user mix an opaque colour from three red, green and blue sliders.
 * Any slider change rebuilds the colour from all three current slider values, stores it, and
 * paints the preview square with it. A caller reads the result through GetCurColor or GetCurBrush
 * once OK has set DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OverlayTextImage
{
    public partial class ColorsDialog : ChildWindow
    {
        private Brush brush = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
        /// <summary>
        /// Starts out Yellow, as the brush and the square do, until a slider moves.
        /// </summary>
        Color Colorcurrent = System.Windows.Media.Colors.Yellow;
        public ColorsDialog()
        {
            InitializeComponent();
            // Bounding each channel slider to 0–255 keeps the values within the range
            // Convert.ToByte accepts in the handlers.
            RColor.Minimum = 0;
            RColor.Maximum = 255;

            GColor.Minimum = 0;
            GColor.Maximum = 255;

            BColor.Minimum = 0;
            BColor.Maximum = 255;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the child window and marks the choice as accepted;
            // MainPage applies the colour only when this is true.
            this.DialogResult = true;
        }

        private void RColor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reads all three sliders, not just the one that moved, so the colour stays in step.
            // The (int) cast truncates, so 200.7 becomes 200. Alpha is fixed at 255, so the colour
            // is opaque.
            Colorcurrent = Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value));
            brush = new SolidColorBrush(Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value)));
            rectangle1.Fill = brush;
        }

        /// <summary>
        /// Same rebuild as the red handler; only the slider raising the event differs.
        /// </summary>
        private void GColor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Colorcurrent = Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value));
            brush = new SolidColorBrush(Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value)));
            rectangle1.Fill = brush;
        }

        private void BColor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Colorcurrent = Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value));
            brush = new SolidColorBrush(Color.FromArgb(255, Convert.ToByte((int)RColor.Value), Convert.ToByte((int)GColor.Value), Convert.ToByte((int)BColor.Value)));
            rectangle1.Fill = brush;
        }

        /// <summary>
        /// Returns the brush built by the last slider change, or the initial yellow brush if no
        /// slider has moved.
        /// </summary>
        public Brush GetCurBrush()
        {
            return brush;
        }

        public Color GetCurColor()
        {
            return Colorcurrent;
        }
    }
}
