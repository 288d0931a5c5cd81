/*
 * Spins image1 by animating the Angle of a RotateTransform from 0 to 360 in a storyboard that
 * repeats forever. InitTransform runs after InitializeComponent because it needs image1. Setting
 * IsStart starts or stops the storyboard. strImage is a dependency-backed string that defaults to
 * "Transparent".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace ExternalControl
{
    /// <summary>
    /// Interaction logic for TransformControl.xaml
    /// </summary>

    public partial class TransformControl : UserControl
    {
        public TransformControl()
        {
            this.InitializeComponent();

            InitTransform();
        }

        private void InitTransform()
        {
            // A 4-second duration at SpeedRatio 2 gives one full turn every 2 seconds.
            DoubleAnimation DA = new DoubleAnimation();
            RotateTransform rot = new RotateTransform();
            this.image1.RenderTransform = rot;
            m_storyboard.RepeatBehavior = RepeatBehavior.Forever;
            m_storyboard.SpeedRatio = 2;
            DA.From = 0;
            DA.To = 360;
            DA.Duration = new Duration(new TimeSpan(0, 0, 4));

            Storyboard.SetTarget(DA, image1);
            // This path only resolves while image1's RenderTransform is still the RotateTransform
            // assigned above.
            Storyboard.SetTargetProperty(DA, new PropertyPath("RenderTransform.Angle"));

            m_storyboard.Children.Add(DA);
        }


        private bool m_bstart;
        public bool IsStart
        {
            get { return m_bstart; }
            set
            {
                // Setting true while the animation is already running calls Begin again, which
                // restarts the turn from 0.
                m_bstart = value;
                if (m_bstart)
                {
                    m_storyboard.Begin();
                }
                else
                {
                    m_storyboard.Stop();
                }
            }
        }

        public string strImage
        {
            get { return (string)GetValue(ImagePropty); }
            set { SetValue(ImagePropty, value); }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the storyboard already exists
        /// when InitTransform configures it.
        /// </summary>
        Storyboard m_storyboard = new Storyboard();

        /// <summary>
        /// Registered under the name "strImage" so that it pairs with the wrapper above.
        /// </summary>
        static DependencyProperty ImagePropty =
          DependencyProperty.Register("strImage", typeof(string), typeof(TransformControl), new PropertyMetadata("Transparent"));
    }
}
