/*
 * Shows a waiting overlay whose mask layer fades in each time the control becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace veldaza.CloudCude.Evaluate.Control
{
    /// <summary>
    /// ControlWaiting.xaml 的交互逻辑
    /// </summary>
    public partial class ControlWaiting : UserControl
    {
        /// <summary>
        /// Shared by all instances; every fade lasts 0.3 seconds.
        /// </summary>
        private static Duration _duration = new Duration(TimeSpan.FromSeconds(0.3));
        public ControlWaiting()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ControlWaiting_IsVisibleChanged);
        }

        /// <summary>
        /// Runs on both show and hide but animates only on show. Each show restarts the fade from 0
        /// to 0.2 opacity and replaces any animation already running on MaskLayer.
        /// </summary>
        private void ControlWaiting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                this.MaskLayer.BeginAnimation(UserControl.OpacityProperty, new DoubleAnimation(0, 0.2, _duration));
            }
        }

    }
}
