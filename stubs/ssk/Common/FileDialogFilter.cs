// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
namespace ssk.Common
{
    /// <summary>
    /// One "description|patterns" entry each, for the Filter of a file dialog; callers join
    /// several with "|". The extensions are the ones the resource screens sort by type.
    /// </summary>
    public static class FileDialogFilter
    {
        public const string AllFilter = "所有文件(*.*)|*.*";
        public const string PictureFilter = "图片(*.png;*.jpg;*.bmp)|*.png;*.jpg;*.bmp";
        public const string VideoFilter = "视频(*.avi;*.mp4)|*.avi;*.mp4";
        public const string Unity3dFilter = "Unity3d(*.unity3d)|*.unity3d";
        public const string WordFilter = "Word(*.doc;*.docx)|*.doc;*.docx";
        public const string ExcelFilter = "Excel(*.xls;*.xlsx)|*.xls;*.xlsx";
        public const string PPtFilter = "PowerPoint(*.ppt;*.pptx)|*.ppt;*.pptx";
        public const string PdfFilter = "PDF(*.pdf)|*.pdf";
        public const string FlashFilter = "Flash(*.swf)|*.swf";
    }
}
