using System;
using System.IO;

namespace AppUpdaterC.Example
{
    /// <summary>
    /// Updates the application whose INI file is given on the command line
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            IAppUpdater updater = new AppUpdater(Path.GetFullPath(args[0]));
            Console.WriteLine(updater.Update() ? "Updated." : "Nothing to update.");
        }
    }
}
