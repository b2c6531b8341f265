using System.Windows.Forms;


namespace DriveRecorderViewer
{
    public delegate void MarkerEvent();
    public delegate void PlayAreaEvent();
    public delegate void PasswordDialogEventHandler(DialogResult result);
    public delegate void SenseDialogEventHandler(DialogResult result);
    public delegate void RecordConfigDialogEventHandler(DialogResult result);

    /// <summary>
    /// Search direction, backward or forward.
    /// </summary>
    internal enum SearchEvent
    {
        back,
        next
    }

    /// <summary>
    /// 直前,直後を検索するときのモード
    /// </summary>
    public enum TimeFindMode
    {
        start,
        end
    }

    /// <summary>
    /// 直前、直後の探索
    /// </summary>
    public enum TimeFindType
    {
        back,
        next
    }

    /// <summary>
    /// 再生の時間の限界位置を指定
    /// </summary>
    public enum PlayTimeMax
    {
        /// <summary>
        /// 限界なし
        /// </summary>
        NONE,

        /// <summary>
        /// ファイルの最終位置
        /// </summary>
        FILE_LAST,

        /// <summary>
        /// Userの終了位置
        /// </summary>
        USER_END,
    }

    /// <summary>
    /// 再生の時間の初期位置を指定
    /// </summary>
    public enum PlayTimeMin
    {
        /// <summary>
        /// 位置指定なし。
        /// </summary>
        NONE,

        /// <summary>
        /// ファイルの先頭位置
        /// </summary>
        FILE_TOP,

        /// <summary>
        /// Userの開始位置
        /// </summary>
        USER_START
    }//enum PlayTimeMin
}
