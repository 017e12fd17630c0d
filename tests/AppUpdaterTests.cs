/*
 * Runs AppUpdater.Update against real folders, then checks both the files and the Version in
 * App.ini. xunit builds a new instance for each test, so each test gets its own temporary root,
 * which MakeFolders fills and Dispose deletes with everything in it.
 */
using System;
using System.IO;
using AppUpdaterC.Helper;
using Xunit;

namespace AppUpdaterC.Tests
{
    /// <summary>
    /// An application folder (App.ini, app.txt) and an update folder (App.ini, app.txt, sub/new.txt) in a new temporary folder
    /// </summary>
    public class AppUpdaterTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        private string AppIni => Path.Combine(root, "app", "App.ini");

        private void MakeFolders(string appVersion, string updatePath, string updateVersion)
        {
            Directory.CreateDirectory(Path.Combine(root, "app"));
            Directory.CreateDirectory(Path.Combine(root, "update", "sub"));
            // UpdatePath is written only to the application's INI file, and the update folder's
            // App.ini carries just the Version.
            File.WriteAllText(AppIni, $"[Update]\nVersion={appVersion}\nUpdatePath={updatePath}\n");
            File.WriteAllText(Path.Combine(root, "app", "app.txt"), "old");
            File.WriteAllText(Path.Combine(root, "update", "App.ini"), $"[Update]\nVersion={updateVersion}\n");
            File.WriteAllText(Path.Combine(root, "update", "app.txt"), "new");
            File.WriteAllText(Path.Combine(root, "update", "sub", "new.txt"), "added");
        }

        /// <summary>
        /// An empty Version does not parse, which leaves current null, and any parsed version
        /// compares greater than null, so the update still happens.
        /// </summary>
        [Theory]
        [InlineData("1.0")]
        [InlineData("")]
        public void UpdatesFromANewerUpdateFolder(string appVersion)
        {
            MakeFolders(appVersion, Path.Combine(root, "update"), "1.1");

            Assert.True(new AppUpdater(AppIni).Update());

            Assert.Equal("new", File.ReadAllText(Path.Combine(root, "app", "app.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(root, "app", "sub", "new.txt")));
            Assert.Equal("1.1", IniFileHelper.ReadValueByIni("Update", "Version", AppIni));
        }

        /// <summary>
        /// Version compares numerically: minor 10 beats 9, so 1.9 is older even though it sorts
        /// after 1.10 as text.
        /// </summary>
        [Theory]
        [InlineData("1.10", "update", "1.9")]
        [InlineData("1.0", "", "1.1")]
        public void ChangesNothingWithoutANewerUpdateFolder(string appVersion, string updateFolder, string updateVersion)
        {
            // An empty updateFolder becomes an empty UpdatePath, so Update returns before it reads
            // any Version.
            MakeFolders(appVersion, updateFolder == "" ? "" : Path.Combine(root, updateFolder), updateVersion);

            Assert.False(new AppUpdater(AppIni).Update());

            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "app", "app.txt")));
            // The missing sub folder shows that nothing was copied.
            Assert.False(Directory.Exists(Path.Combine(root, "app", "sub")));
            Assert.Equal(appVersion, IniFileHelper.ReadValueByIni("Update", "Version", AppIni));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
