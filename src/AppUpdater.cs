using System;
using System.IO;
using AppUpdaterC.Helper;

namespace AppUpdaterC
{
    /// <summary>
    /// Updates an application from its update folder, with the settings of section [Update] of its INI file
    /// </summary>
    public class AppUpdater : IAppUpdater
    {
        private const string Section = "Update";

        private readonly string iniFilePath;

        /// <summary>
        /// Updater of the application whose INI file is given
        /// </summary>
        /// <param name="iniFilePath">full path of the application's INI file</param>
        public AppUpdater(string iniFilePath)
        {
            this.iniFilePath = iniFilePath;
        }

        /// <summary>
        /// Copies the update folder over the application's folder when the update folder's INI file has a higher Version
        /// </summary>
        /// <returns>true when the application was updated</returns>
        public bool Update()
        {
            string updatePath = IniFileHelper.ReadValueByIni(Section, "UpdatePath", iniFilePath);
            string iniFileName = Path.GetFileName(iniFilePath);
            string updateIniFilePath = Path.Combine(updatePath, iniFileName);
            if (updatePath == "" || !File.Exists(updateIniFilePath))
            {
                return false;
            }

            string newVersion = IniFileHelper.ReadValueByIni(Section, "Version", updateIniFilePath);
            Version.TryParse(IniFileHelper.ReadValueByIni(Section, "Version", iniFilePath), out Version current);
            if (!Version.TryParse(newVersion, out Version update) || update <= current)
            {
                return false;
            }

            string appPath = Path.GetDirectoryName(iniFilePath);
            foreach (string file in Directory.GetFiles(updatePath, "*", SearchOption.AllDirectories))
            {
                string relativePath = Path.GetRelativePath(updatePath, file);
                if (relativePath != iniFileName)
                {
                    string target = Path.Combine(appPath, relativePath);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
            IniFileHelper.WriteValueByIni(Section, "Version", newVersion, iniFilePath);
            return true;
        }
    }
}
