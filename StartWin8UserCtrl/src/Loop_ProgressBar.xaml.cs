/*
 * Shows a looping animation while the bAnimate dependency property is true. A change to the
 * property reaches the static callback, which calls animateCtrl on the instance to begin or stop
 * the storyboard loaded from the control's resources in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace StartWin8UserCtrl
{
    /// <summary>
    /// Loop_ProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class Loop_ProgressBar : UserControl
    {
        // Using a DependencyProperty as the backing store for bAnimate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty bAnimateDependency =
            DependencyProperty.Register("bAnimate", typeof(bool), typeof(Loop_ProgressBar), new PropertyMetadata(false, new PropertyChangedCallback(onbAnimateChange)));

        Storyboard animateStoryboard = null;
        public Loop_ProgressBar()
        {
            InitializeComponent();
            // InitializeComponent must run first so the XAML resources exist for this lookup.
            animateStoryboard = FindResource("animate_storyboard") as Storyboard;
        }

        public Boolean bAnimate
        {
            get { return (Boolean)GetValue(bAnimateDependency); }
            set { SetValue(bAnimateDependency, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so with the false default nothing
        /// starts until bAnimate is first set true.
        /// </summary>
        static void onbAnimateChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Boolean newAnimate = (Boolean)e.NewValue;
            Loop_ProgressBar progressBar = d as Loop_ProgressBar;
            progressBar.animateCtrl(newAnimate);
        }

        public void animateCtrl(bool bAnimate)
        {
            if (bAnimate)
            {
                animateStoryboard.Begin();
            }
            else
            {
                animateStoryboard.Stop();
            }
        }
    }
}
