/*
 * Entry point for the Windows Forms app. It sets SysAD.TrialMode when the app is
 * ClickOnce-deployed, no matching USB key file is found and a local debug marker file is absent,
 * then starts MainForm. CheckUSBProtect walks WMI from USB disks to their partitions and then to
 * their logical disks. For each disk it derives a file name from the USB device's PNP ID and
 * compares that file's text with an encryption of the same ID. On the first match it stores the
 * file path in SysAD.USBProtectFile.
 */
using System;
using System.IO;

using System.Management;
using System.Text;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The checks short-circuit left to right, so the USB scan runs only for ClickOnce
            // deployments.
            if (SysAD.IsClickOnceDeployed && CheckUSBProtect() == false && File.Exists(@"C:\Avail\Debug.txt") == false)
            {
                SysAD.TrialMode = true;

                MinoLia.MsgBox.Show("プロテクトキーがありません。試用モードで起動します。", "試用モードで起動");
            }
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Unhandled exceptions on the UI thread are shown in a message box instead of the
            // default Windows Forms error dialog.
            Application.ThreadException += (s, e) => MinoLia.MsgBox.Show(e.Exception, "エラー");
            Application.Run(new MainForm());
        }

        static bool CheckUSBProtect() 
        {
            // One searcher object is reused. Its query string is replaced for each association
            // step, and Get is called again to run the new query.
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\CIMV2", @"SELECT * FROM Win32_DiskDrive Where InterfaceType='USB'"))
            {
                //USBメモリの取得
                foreach (ManagementObject mo in mos.Get())
                {
                    // The disk's DeviceID is the key in the ASSOCIATORS OF query that finds its
                    // partitions.
                    string deviceId = mo.GetPropertyValue("DeviceID").ToString();//物理ドライブｎ

                    //物理ドライブにパーティションの情報を関連付けて取得
                    mos.Query.QueryString =
                        "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceId +
                        "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";

                    ManagementObjectCollection partitions = mos.Get();
                    if (partitions.Count == 0)
                        continue;

                    foreach (ManagementObject partition in partitions)
                    {
                        string driveId = partition.GetPropertyValue("DeviceID").ToString();
                        //パーティションに論理ドライブの情報を関連付けて取得
                        mos.Query.QueryString =
                            "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + driveId + "'} " +
                            "WHERE AssocClass = Win32_LogicalDiskToPartition";


                        ManagementObjectCollection logicalDisks = mos.Get();

                        if (logicalDisks.Count == 0)
                            continue;


                        foreach (ManagementObject logicalDisk in logicalDisks)
                        {
                            // The logical disk's DeviceID is the root under which the bin folder
                            // is looked for.
                            string InfomationPosition = logicalDisk.GetPropertyValue("DeviceID").ToString();
                            // Everything after the last backslash of the USB disk's PNPDeviceID is
                            // used both to build the file name and as the text that gets
                            // encrypted.
                            string DeviceNo = mo.GetPropertyValue("PNPDeviceID").ToString();
                            int index = DeviceNo.LastIndexOf('\\');
                            string ProductNumber = DeviceNo.Substring(index + 1);

                            StringBuilder sb = new StringBuilder();
                            // Maps each character: & becomes _, and an uppercase hex digit is
                            // XORed with 15 and written as lowercase hex. All other characters,
                            // including lowercase a to f, are kept. For example, 1A&X becomes
                            // e5_X, since 1 ^ 15 = 14 gives e and 10 ^ 15 = 5 gives 5.
                            for (int i = 0; i < ProductNumber.Length; i++)
                            {
                                string sAlphabet = ProductNumber.Substring(i, 1);
                                switch (sAlphabet)
                                {
                                    case "&":
                                        sb.Append("_");
                                        break;
                                    case "0":
                                    case "1":
                                    case "2":
                                    case "3":
                                    case "4":
                                    case "5":
                                    case "6":
                                    case "7":
                                    case "8":
                                    case "9":
                                    case "A":
                                    case "B":
                                    case "C":
                                    case "D":
                                    case "E":
                                    case "F":
                                        int value = Convert.ToInt32(sAlphabet, 16) ^ 15;
                                        sb.Append(Convert.ToString(value, 16));
                                        break;
                                    default:
                                        sb.Append(sAlphabet);
                                        break;
                                }
                            }
                            string FileName = sb.ToString() + ".bin";
                            string InfoFilePath = Path.Combine(InfomationPosition, @"bin", FileName);
                            if (File.Exists(InfoFilePath))
                            {
                                // The stored file must contain exactly this encrypted form of the
                                // untransformed product number, read as UTF-8.
                                string CompareData = MinoLia.Encryption.AESCryption.Encrypt(ProductNumber, "AES_KEY_PLACEHOLDER", "AES_IV_PLACEHOLDER");
                                if (CompareData == File.ReadAllText(InfoFilePath, Encoding.UTF8))
                                {
                                    // Stops at the first match. The method returns false only when
                                    // no logical disk of any USB drive has a matching file.
                                    SysAD.USBProtectFile = InfoFilePath;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

    }
}
