/*
 * Runs the NGenTheApp installer in-process against a temporary install folder and checks each
 * ticked step's effect: the add-on unpacked into a browser install found in LocalMachine, the
 * download handler and context-menu entry under the current user's registry, and the template
 * shortcut placed on the desktop and in Quick Launch. An Uninstall run must then undo all of
 * these. A second test checks that an install finding no browser still does the other steps.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using SetupCustomTasks;
using Xunit;

public class InstallerTests
{
    const string Firefox = @"Software\Mozilla\Mozilla Firefox";
    const string IE = @"Software\Microsoft\Internet Explorer";
    const string MenuEntry = @"MenuExt\Download with Faster Downloader";
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "InstallerTests") + "/";
    static readonly string InstallFolder = Temp + "install/";
    static readonly string Desktop = Temp + "desktop/Faster Downloader.lnk";
    static readonly string QuickLaunch = Temp + "config/Microsoft/Internet Explorer/Quick Launch/Faster Downloader.lnk";

    // A fresh install folder with the template shortcut and the add-on, and the user's desktop and
    // Quick Launch folders moved to empty temporary ones.
    public InstallerTests()
    {
        if (Directory.Exists(Temp))
            Directory.Delete(Temp, true);
        Directory.CreateDirectory(InstallFolder);
        Directory.CreateDirectory(Path.GetDirectoryName(Desktop));
        Directory.CreateDirectory(Path.GetDirectoryName(QuickLaunch));
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.GetDirectoryName(Desktop));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Temp + "config");
        // The shortcut holds only the text "template", so a copy can be recognized by reading it
        // back.
        File.WriteAllText(InstallFolder + "Faster Downloader.lnk", "template");
        // The add-on package is built as a zip of two one-byte entries, one of them in a
        // subfolder, so the install must also recreate chrome/content when it unpacks.
        using (ZipOutputStream xpi = new ZipOutputStream(File.Create(InstallFolder + "fdmozext.xpi")))
        {
            foreach (string name in new string[] { "install.rdf", "chrome/content/overlay.js" })
            {
                xpi.PutNextEntry(new ZipEntry(name));
                xpi.Write(new byte[] { 42 }, 0, 1);
            }
        }
        // Removing this LocalMachine key means only the versions a test adds are found, and the
        // false argument lets the key be missing.
        Registry.LocalMachine.DeleteSubKeyTree(Firefox, false);
    }

    static void Run(bool install, params string[] ticked)
    {
        NGenTheApp installer = new NGenTheApp();
        installer.Context = new InstallContext();
        // The context parameters carry the setup's values: assemblypath gives the install folder,
        // and each ticked box name is set to "1", while a box that is not ticked is simply absent.
        installer.Context.Parameters["assemblypath"] = InstallFolder + "SetupCustomTasks.dll";
        foreach (string box in ticked)
            installer.Context.Parameters[box] = "1";
        if (install)
            installer.Install(new Hashtable());
        else
            installer.Uninstall(new Hashtable());
    }

    [Fact]
    public void InstallWithEveryBoxTickedThenUninstallUndoesEachStep()
    {
        // "9.0" sorts after "10.0", so its Firefox gets the add-on.
        Registry.LocalMachine.CreateSubKey(Firefox + @"\10.0\Main").SetValue("Install Directory", Temp + "firefox10");
        Registry.LocalMachine.CreateSubKey(Firefox + @"\9.0\Main").SetValue("Install Directory", Temp + "firefox9");
        string extension = Temp + "firefox9/extensions/fdmozext@fasterdownloader.com/";

        Run(true, "cbfirefox", "cbiexplore", "cbdesktop", "cbquicklaunch");
        Assert.True(File.Exists(extension + "install.rdf"));
        Assert.True(File.Exists(extension + "chrome/content/overlay.js"));
        Assert.False(Directory.Exists(Temp + "firefox10"));
        RegistryKey ie = Registry.CurrentUser.OpenSubKey(IE);
        Assert.Equal("{AECB3C96-189C-35F9-9C0B-A3832B3C1839}", ie.GetValue("DownloadUI"));
        Assert.Equal(InstallFolder + "dl.htm", ie.OpenSubKey(MenuEntry).GetValue(""));
        Assert.Equal(51, ie.OpenSubKey(MenuEntry).GetValue("Contexts"));
        Assert.Equal("template", File.ReadAllText(Desktop));
        Assert.Equal("template", File.ReadAllText(QuickLaunch));
        // The template is moved, not copied: both new shortcuts hold its text and the original is
        // gone.
        Assert.False(File.Exists(InstallFolder + "Faster Downloader.lnk"));

        // Uninstall runs with no boxes ticked, yet every step is expected to be undone, so removal
        // does not depend on the ticks.
        Run(false);
        Assert.False(Directory.Exists(extension));
        // The DownloadUI value is expected to be left as an empty string, not deleted.
        Assert.Equal("", Registry.CurrentUser.OpenSubKey(IE).GetValue("DownloadUI"));
        Assert.Null(Registry.CurrentUser.OpenSubKey(IE + @"\" + MenuEntry));
        Assert.False(File.Exists(Desktop));
        Assert.False(File.Exists(QuickLaunch));
    }

    [Fact]
    public void InstallWithFirefoxTickedButNoFirefoxFoundInstallsTheRest()
    {
        // The constructor removed every browser version key, so the ticked add-on step finds no
        // install, yet the run must finish without an exception and still place the desktop
        // shortcut.
        Run(true, "cbfirefox", "cbdesktop");
        Assert.Equal("template", File.ReadAllText(Desktop));
        Assert.False(File.Exists(InstallFolder + "Faster Downloader.lnk"));
    }
}
