// Part of the PowerPoint stand-in (Program.cs): the window with the add-in's ribbon, a button for each
// of its buttons (those of a split button after it), kept to the labels and visibility that the
// add-in sets (from any thread), and the shapes of the current slide, each printed as it comes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;

namespace PowerPoint
{
    class RibbonWindow : Form
    {
        readonly List<Tuple<RibbonButton, RibbonButton, Button>> buttons = new List<Tuple<RibbonButton, RibbonButton, Button>>();
        readonly ListBox shapes = new ListBox { Dock = DockStyle.Fill };
        readonly Shapes slide;

        public RibbonWindow(IEnumerable<RibbonBase> ribbons, Microsoft.Office.Interop.PowerPoint.Application application)
        {
            Text = application.ActivePresentation.Name + " - PowerPoint";
            ClientSize = new Size(900, 360);
            slide = application.ActiveWindow.Selection.SlideRange.Shapes;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 80 };
            foreach (RibbonGroup group in ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups))
            {
                bar.Controls.Add(new Label { Text = "|", AutoSize = true });
                foreach (RibbonButton button in group.Items.OfType<RibbonButton>())
                {
                    Add(bar, button, null);
                    foreach (RibbonButton item in (button as RibbonSplitButton)?.Items.OfType<RibbonButton>() ?? Enumerable.Empty<RibbonButton>())
                        Add(bar, item, button);
                }
            }
            Controls.Add(shapes);
            Controls.Add(bar);
            var timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) => Show();
            timer.Start();
            Show();
        }

        void Add(Control bar, RibbonButton ribbonButton, RibbonButton splitButton)
        {
            var button = new Button { AutoSize = true };
            button.Click += (sender, e) => ribbonButton.PerformClick();
            bar.Controls.Add(button);
            buttons.Add(Tuple.Create(ribbonButton, splitButton, button));
        }

        new void Show()
        {
            foreach (var button in buttons)
            {
                button.Item3.Text = button.Item1.Label;
                button.Item3.Visible = button.Item1.Visible && (button.Item2 == null || button.Item2.Visible);
            }
            foreach (Shape shape in slide.Skip(shapes.Items.Count))
            {
                shapes.Items.Add(shape);
                Console.WriteLine(shape);
            }
        }
    }
}
