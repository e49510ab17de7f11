// Stand-in for the Windows Script Host shortcut object (IWshRuntimeLibrary): only the members that
// 002_ExDEGASetup and 003_ExDEGASetup call (WshShell.CreateShortcut, IWshShortcut.TargetPath,
// WorkingDirectory, Save). Save() writes the shortcut as plain INI text at the path given to
// CreateShortcut instead of a binary .lnk file.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        // Like the COM object, returns object; callers cast it to IWshShortcut.
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string pathLink;

        internal WshShortcut(string pathLink)
        {
            this.pathLink = pathLink;
        }

        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";

        public void Save()
        {
            File.WriteAllText(pathLink,
                "[Shortcut]\r\n" +
                "Target=" + TargetPath + "\r\n" +
                "WorkingDirectory=" + WorkingDirectory + "\r\n");
        }
    }
}
