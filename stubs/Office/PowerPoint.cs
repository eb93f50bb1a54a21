// Stand-in for PowerPoint's interop (Microsoft.Office.Interop.PowerPoint) and Office.Core, not served:
// the application with its open presentation (a path and name once it is saved) and the current
// slide, whose shapes AddPicture adds to. It draws and saves nothing; the host prints the shapes.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpMouseActivation
    {
        ppMouseClick = 1
    }

    public class Application
    {
        /// <summary>PowerPoint with one presentation open: the saved file at fullName, or a new one (null).</summary>
        public Application(string fullName)
        {
            ActivePresentation = new Presentation(fullName);
            ActiveWindow = new DocumentWindow();
        }

        public Presentation ActivePresentation { get; }

        public DocumentWindow ActiveWindow { get; }
    }

    public class Presentation
    {
        public Presentation(string fullName)
        {
            Path = fullName == null ? "" : System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fullName));
            Name = fullName == null ? "演示文稿1" : System.IO.Path.GetFileName(fullName);
        }

        /// <summary>The folder of the saved file; "" until it is saved.</summary>
        public string Path { get; }

        public string Name { get; }
    }

    public class DocumentWindow
    {
        public Selection Selection { get; } = new Selection();
    }

    /// <summary>What is selected in the window: here always the current slide.</summary>
    public class Selection
    {
        public SlideRange SlideRange { get; } = new SlideRange();
    }

    public class SlideRange
    {
        public Shapes Shapes { get; } = new Shapes();
    }

    public class Shapes : IEnumerable<Shape>
    {
        private readonly List<Shape> shapes = new List<Shape>();

        /// <summary>Puts the picture file on the slide at left, top (points) in width x height.</summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            var shape = new Shape { Name = "Picture " + (shapes.Count + 1), PictureFile = FileName, LinkToFile = LinkToFile == MsoTriState.msoTrue, Left = Left, Top = Top, Width = Width, Height = Height };
            lock (shapes)
                shapes.Add(shape);
            return shape;
        }

        public IEnumerator<Shape> GetEnumerator()
        {
            lock (shapes)
                return new List<Shape>(shapes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Shape
    {
        public string Name { get; set; }

        public string PictureFile { get; set; }

        public bool LinkToFile { get; set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public ActionSettings ActionSettings { get; } = new ActionSettings();

        public override string ToString()
        {
            Hyperlink click = ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink;
            return string.Format("{0}: {1} at {2},{3} size {4}x{5}, click opens \"{6}\" ({7})", Name, PictureFile, Left, Top, Width, Height, click.Address, click.ScreenTip);
        }
    }

    /// <summary>What a click on the shape does.</summary>
    public class ActionSettings
    {
        private readonly Dictionary<PpMouseActivation, ActionSetting> settings = new Dictionary<PpMouseActivation, ActionSetting>
        {
            { PpMouseActivation.ppMouseClick, new ActionSetting() }
        };

        public ActionSetting this[PpMouseActivation index] => settings[index];
    }

    public class ActionSetting
    {
        public Hyperlink Hyperlink { get; } = new Hyperlink();
    }

    public class Hyperlink
    {
        /// <summary>The file or address it opens (relative to the presentation's folder).</summary>
        public string Address { get; set; }

        public string SubAddress { get; set; }

        public string ScreenTip { get; set; }

        public string TextToDisplay { get; set; }
    }
}
