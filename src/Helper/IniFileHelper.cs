/*
 * Reads and writes string values in INI files through the Windows kernel32 private-profile
 * functions, so it works only on Windows. Both methods take a full file path and address each
 * value by section and key.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AppUpdaterC.Helper
{
    internal class IniFileHelper
    {
        /// <summary>
        /// CharSet.Auto selects the Unicode entry points on current Windows.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        static extern long WritePrivateProfileString(string section, string key, string value, string iniFilePath);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnValue, int size, string filePath);



        /// <summary>
        /// 将数值写入INI文件的小节中
        /// </summary>
        /// <param name="section">小节</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="iniFilePath">ini文件全路径</param>
        public static void WriteValueByIni(string section, string key, string value, string iniFilePath)
        {
            try
            {
                
                WritePrivateProfileString(section, key, value, iniFilePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 从INI文件的小节中读取值
        /// </summary>
        /// <param name="section">小节</param>
        /// <param name="key">键</param>
        /// <param name="iniFilePath">ini文件全路径</param>
        /// <returns></returns>
        public static string ReadValueByIni(string section, string key, string iniFilePath)
        {
            try
            {
                StringBuilder building = new StringBuilder(8192);
                // The 8192-character buffer bounds the value, so longer values come back cut to
                // fit. A missing section or key yields the empty default.
                GetPrivateProfileString(section, key, "", building, 8192, iniFilePath);
                return building.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }






    }
}
