// Stand-in for the VSTO runtime's ribbon (Microsoft.Office.Tools.Ribbon, not served): the tab, groups
// and controls that an add-in's ribbon designer code builds, holding what it sets. The host shows
// them and raises their Click, and the ribbon's Load once it has built it (AddInBase.Load).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
        public RibbonUIEventArgs(RibbonBase ribbon)
        {
            Ribbon = ribbon;
        }

        public RibbonBase Ribbon { get; }
    }

    public enum RibbonControlSize
    {
        RibbonControlSizeRegular,
        RibbonControlSizeLarge
    }

    public enum RibbonControlIdType
    {
        Custom,
        Office
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
    }

    /// <summary>What tabs, groups and controls share: a name, a label, a tag and their layout calls (nothing to lay out here).</summary>
    public abstract class RibbonComponent
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public object Tag { get; set; }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public class RibbonControl : RibbonComponent
    {
        public bool Visible { get; set; } = true;
    }

    public class RibbonSeparator : RibbonControl
    {
    }

    public class RibbonButton : RibbonControl
    {
        public RibbonControlSize ControlSize { get; set; }

        public string Description { get; set; }

        public Image Image { get; set; }

        public bool ShowImage { get; set; }

        public string SuperTip { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>A click on the button, as Office reports it.</summary>
        public void PerformClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    /// <summary>A button with a list of further buttons under it.</summary>
    public class RibbonSplitButton : RibbonButton
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();

        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    /// <summary>Makes the ribbon's parts (Globals.Factory.GetRibbonFactory() of the add-in).</summary>
    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();

        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();

        public RibbonButton CreateRibbonButton() => new RibbonButton();

        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton();

        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
    }

    /// <summary>The base of an add-in's ribbon: its tabs, and Load, raised once the host has built it.</summary>
    public class RibbonBase : Component
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }

        public string Name { get; set; }

        /// <summary>The Office windows the ribbon is for ("Microsoft.PowerPoint.Presentation").</summary>
        public string RibbonType { get; set; }

        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public event RibbonUIEventHandler Load;

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        internal void OnLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs(this));
        }
    }
}
