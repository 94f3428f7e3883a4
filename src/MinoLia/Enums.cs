namespace MinoLia
{
    public enum DBT
    {
        /// <summary>
        /// These are the Windows DBT codes sent in wParam of WM_DEVICECHANGE.
        /// </summary>
        DBT_DEVICEARRIVAL = 32768,       //Device has been inserted and is now available
        DBT_DEVICEQUERYREMOVE = 32769,   //Request permission to remove a device
        DBT_DEVICEQUERYREMOVEFAILED = 32770, //Device-removal request failed
        DBT_DEVICEREMOVEPENDING = 32771, //Device is about to be removed
        DBT_DEVICEREMOVECOMPLETE = 32772,//Device has been removed
    }

    public enum VbStrConv
    {
        /// <summary>
        /// Each value is a distinct bit, as in the Visual Basic StrConv codes.
        /// </summary>
        Hiragana = 0x20,
        //カタカナをひらがなに変換する。 
        Narrow = 8,
        //全角の文字を半角に変換する。Shift-JIS 用 
        Wide = 4
        //半角の文字を全角に変換する。Shift-JIS 用
    }

    /// <summary>
    /// uint matches the unsigned Win32 message identifier.
    /// </summary>
    public enum WINDOW_MESSAGES : uint
    {
        WM_LBUTTONDOWN = 0x0201, //マウスの左ボタンが押された
        WM_RBUTTONDOWN = 0x0204, //マウスの右ボタンが押された 
        WM_MOUSEWHEEL = 0x020A, //ホイール回転
        WM_DEVICECHANGE = 0x0219, //デバイス状態が変化した 
    }
}
