using Microsoft.Office.Tools.Ribbon;

namespace veldaza.PPTEditor
{
    /// <summary>The ribbon's buttons, made and laid out by InitializeComponent (PPTViewer.cs).</summary>
    public partial class PPTViewer
    {
        internal RibbonButton btnAdd;
        internal RibbonButton btnAddImg;
        internal RibbonButton btnAddVideo;
        internal RibbonButton btnAddUnity3d;
        internal RibbonButton btnAddFlash;
        internal RibbonSplitButton splitButton1;
        internal RibbonButton button1;
        internal RibbonButton button2;
        internal RibbonButton button3;
        internal RibbonButton button4;
        internal RibbonButton btnLogin;
        internal RibbonSplitButton splitButtonLogoff;
        internal RibbonButton btnLogoff;
        internal RibbonButton button7;
        internal RibbonButton button5;
    }
}
