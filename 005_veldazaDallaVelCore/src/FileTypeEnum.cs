/*
 * Numbers the kinds of file the program distinguishes. IFile.FileType holds one of these values,
 * and OtherType, being 0, is the default for an unset field.
 */
namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileTypeEnum
    {
        OtherType = 0,
        ApkType = 1,
        DocType = 2,
        ExeType = 3,
        FolderType = 4,
        ImgType = 5,
        MixFileType = 6,
        MusicType = 7,
        PdfType = 8,
        PptType = 9,
        RarType = 10,
        TorrentType = 11,
        TxtType = 12,
        VideoType = 13,
        XlsType = 14,
        /// <summary>
        /// 实训教具包(训练中心下载的教具)
        /// </summary>
        NECourseC4D = 15,
    }
}
