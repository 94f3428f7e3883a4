/*
 * Resolves files in the folder the program runs from, and reads and writes per-user string
 * settings under HKEY_CURRENT_USER, using the registry key layout of VB's GetSetting and
 * SaveSetting.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace MinoLia
{
    /// <summary>
    /// 実行環境（実行ファイルの場所、設定の保存先）
    /// </summary>
    public static class ADSystem
    {
        /// <summary>実行ファイルと同じフォルダにあるファイルの絶対パス</summary>
        public static string GetExePath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        // VB の GetSetting / SaveSetting と同じ場所に保存する
        private static string RegKey(string app, string section)
        {
            return $@"Software\VB and VBA Program Settings\{app}\{section}";
        }

        public static string RegRead(string app, string section, string key, string defaultValue)
        {
            // OpenSubKey gives null for a missing key, and "as string" gives null for a missing or
            // non-string value such as a DWORD, so all three cases fall through to defaultValue.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(RegKey(app, section)))
                return k?.GetValue(key) as string ?? defaultValue;
        }

        public static void RegSave(string app, string section, string key, string value)
        {
            // CreateSubKey opens the key writable, creating any missing parent keys first, so the
            // first save needs no setup.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RegKey(app, section)))
                k.SetValue(key, value);
        }
    }
}
