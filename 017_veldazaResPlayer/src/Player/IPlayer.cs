using veldaza.ResPlayer.Model;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// 内容窗口操作
    /// </summary>
    public interface IPlayer
    {
        /// <summary>
        /// 解密媒体
        /// </summary>
        void playerEncrypt(CurrentSource model);

        /// <summary>
        /// 媒体释放
        /// </summary>
        void Disposed();
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public delegate void Close();

    /// <summary>
    /// Hands the handler an open FileStream rather than a path.
    /// </summary>
    public delegate void EndSource(System.IO.FileStream fs);
    public delegate void OnKey();

}
