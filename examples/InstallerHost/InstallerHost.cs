// Plays the setup that runs the custom tasks: loads SetupCustomTasks.dll from the install folder and
// calls its installer's Install or Uninstall with the parameters that the setup passes.
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

class InstallerHost
{
    static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: InstallerHost.exe install|uninstall <install-folder> [name=value ...]");
            return;
        }
        string assemblyPath = Path.GetFullPath(Path.Combine(args[1], "SetupCustomTasks.dll"));
        foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
        {
            if (!typeof(Installer).IsAssignableFrom(type))
                continue;
            Installer installer = (Installer)Activator.CreateInstance(type);
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = assemblyPath;
            for (int i = 2; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new char[] { '=' }, 2);
                installer.Context.Parameters[pair[0]] = pair[1];
            }
            if (args[0] == "install")
                installer.Install(new Hashtable());
            else
                installer.Uninstall(new Hashtable());
        }
    }
}
