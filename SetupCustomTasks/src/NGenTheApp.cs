using System;
using System.IO;
using System.Configuration.Install;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Diagnostics;

namespace SetupCustomTasks
{
	/// <summary>
	/// This little class performs the creation of the Native Image
	/// as part of the setup process.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class NGenTheApp : System.Configuration.Install.Installer
	{

		/// <summary>
		/// Required by designer
		/// </summary>
		private System.ComponentModel.IContainer components;

		public NGenTheApp()
		{
			// Required by designer
			InitializeComponent();                    
		}


		public override void Install(System.Collections.IDictionary savedState)
		{
			

			base.Install(savedState);
			// Determine where we are running

			// Path to assembly is given in the context parameters.
			string assemblyPath = Context.Parameters["assemblypath"];
			// The prefix up to the file name keeps its trailing backslash, and every path built
			// below is appended straight onto it. If "assemblypath" does not contain this file
			// name, IndexOf returns -1 and Substring throws.
			String strBasePath = assemblyPath.Substring(0, assemblyPath.IndexOf("SetupCustomTasks.dll"));

			//-- ngen the agents

			String downloaderName = strBasePath + "Faster Downloader.exe";
			String catcherName = strBasePath + "IEDownloadCatcher.dll";

			// Each ngen run is waited for, so the compilations happen one after another and finish
			// before the browser steps.
			ProcessStartInfo pi0 = new ProcessStartInfo(GetNgenPath(), "install \""+downloaderName+"\"");
			pi0.UseShellExecute=false;
			pi0.CreateNoWindow=true;
			Process p0 = Process.Start(pi0);
			p0.WaitForExit();

			ProcessStartInfo pi01 = new ProcessStartInfo(GetNgenPath(), "install \""+catcherName+"\"");
			pi01.UseShellExecute=false;
			pi01.CreateNoWindow=true;
			Process p01 = Process.Start(pi01);
			p01.WaitForExit();

			//Firefox plugin??
			if("1".Equals(Context.Parameters["cbfirefox"]))
			{
				CheckFirefoxRunning();
				RegisterFirefoxPlugin(strBasePath);
			} 
            //IE plugin??
			if("1".Equals(Context.Parameters["cbiexplore"]))
			{
				RegisterIEPlugin(strBasePath);
			} 

			//Desktop??
			if("1".Equals(Context.Parameters["cbdesktop"]))
			{
				CreateDesktopSC(strBasePath);	

			}
			//Quick Launch??
			if("1".Equals(Context.Parameters["cbquicklaunch"]))
			{
				CreateQLSC(strBasePath);
			} 
			// The .lnk in the install folder is the template for both shortcut copies, so this
			// deletion has to come after CreateDesktopSC and CreateQLSC.
			CleanupShortcut(strBasePath);
		}

		private void CheckFirefoxRunning()
		{
			// The add-on is unpacked into Firefox's folder, so a running Firefox is asked to close
			// first; the setup goes on once the box is closed.
			if(Process.GetProcessesByName("firefox").Length > 0)
			{
				System.Windows.Forms.MessageBox.Show("Please close Firefox, then click OK to go on.");
			}
		}


		private void CleanupShortcut(string basePath)
		{
			try
			{
				File.Delete(basePath+"Faster Downloader.lnk");
			}
			catch{}
		}
		
		private void CreateQLSC(String basePath)
		{
			try
			{
				// File.Copy does not overwrite, so an existing shortcut throws here and the catch
				// ignores it.
				File.Copy(basePath+"Faster Downloader.lnk", 
					System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
					+"\\Microsoft\\Internet Explorer\\Quick Launch\\Faster Downloader.lnk");
				}
			catch {}
		}

		private void CreateDesktopSC(String basePath)
		{
			try
			{
				File.Copy(basePath+"Faster Downloader.lnk",
				System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Trim()+"\\Faster Downloader.lnk");
			}
			catch {}
		}

		private void RegisterIEPlugin(String basePath)
		{
			try
			{
				RegistryKey csu = Registry.CurrentUser;
				RegistryKey cssw = csu.CreateSubKey(@"Software\Microsoft\Internet Explorer");
				cssw.SetValue("DownloadUI","{AECB3C96-189C-35F9-9C0B-A3832B3C1839}");
				RegistryKey pkey = cssw.CreateSubKey(@"MenuExt\Download with Faster Downloader");
				pkey.SetValue("",basePath+"dl.htm");
				pkey.SetValue("Contexts",51);
			}
			catch{}
		}

		private void UnRegisterIEPlugin()
		{
			try
			{
				RegistryKey csu = Registry.CurrentUser;
				RegistryKey cssw = csu.CreateSubKey(@"Software\Microsoft\Internet Explorer");
				// DownloadUI is set to an empty string here rather than removed.
				cssw.SetValue("DownloadUI","");
				RegistryKey pkey = cssw.CreateSubKey(@"MenuExt");
				pkey.DeleteSubKeyTree("Download with Faster Downloader");
			}
			catch{}
		}
		
		private void RegisterFirefoxPlugin(String basePath)
		{
			try
			{
				string target = GetFirefoxFolder();
				// A null folder means Firefox was not found, and the add-on is then skipped
				// without error.
				if(target != null)
				{
					string plugin = basePath+"fdmozext.xpi";					
					Unzip(plugin, target);
				}
			}
			catch{}
		}

		private string GetFirefoxFolder()
		{
			string target = null;
			RegistryKey lm = Registry.LocalMachine;
			try
			{
				RegistryKey key = lm.OpenSubKey(@"Software\Mozilla\Mozilla Firefox");
				String[] versionSubkeys = key.GetSubKeyNames();
				// This picks the last subkey name in string sort order, not numeric version order.
				// A missing key, no subkeys or a missing value all throw into the catch and give
				// null.
				Array.Sort(versionSubkeys);
				String versionKey =
					versionSubkeys[versionSubkeys.Length-1];
				RegistryKey version =
					key.OpenSubKey(versionKey+@"\Main");
				// The trailing backslash matters because Unzip appends entry directory names
				// directly to this path.
				target = (version.GetValue("Install Directory") as String)+@"\extensions\fdmozext@fasterdownloader.com\";
			}
			catch{}
			return target;
		}

		private void UnRegisterFirefoxPlugin()
		{
			try
			{
				string path = GetFirefoxFolder();
				if(path != null)
				{
					Directory.Delete(path, true);
				}
			}
			catch {}
		}




		public static string GetNgenPath() 
		{ 
			// e.g. c:\windows\microsoft.net\framework\{version}\ngen.exe 
			const string sWinDir = "%WINDIR%"; 
			const string sDotNetPath = @"Framework\v";
			// ToString(3) gives major.minor.build, e.g. 2.0.50727 becomes
			// %WINDIR%\Microsoft.NET\Framework\v2.0.50727\ngen.exe, the ngen of the running
			// runtime.
			string version = Environment.Version.ToString(3); 
			string path = sWinDir + @"\Microsoft.NET\" + sDotNetPath + version + @"\"; 
			string sExpandedPath = Environment.ExpandEnvironmentVariables(path);            
			string ngenpath = Path.Combine(sExpandedPath, "ngen.exe"); 
			return ngenpath; 
		}

		public static string GetRegAsmPath() 
		{ 
			// e.g. c:\windows\microsoft.net\framework\{version}\RegAsm.exe 
			const string sWinDir = "%WINDIR%"; 
			const string sDotNetPath = @"Framework\v";
			string version = Environment.Version.ToString(3); 
			string path = sWinDir + @"\Microsoft.NET\" + sDotNetPath + version + @"\"; 
			string sExpandedPath = Environment.ExpandEnvironmentVariables(path);            
			string regasmpath = Path.Combine(sExpandedPath, "RegAsm.exe"); 
			return regasmpath; 
		}



		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			// Each of these steps swallows its own errors, so a missing browser or shortcut does
			// not stop the native images being removed.
			UnRegisterIEPlugin();
			UnRegisterFirefoxPlugin();
			DeleteShortcuts();

			// remove image
			ProcessStartInfo pi = new ProcessStartInfo(GetNgenPath(), "uninstall \"Faster Downloader\"");
			pi.UseShellExecute=false;
			pi.CreateNoWindow=true;
			Process p = Process.Start(pi);
			p.WaitForExit();

			ProcessStartInfo pi1 = new ProcessStartInfo(GetNgenPath(), "uninstall \"IEDownloadCatcher\"");
			pi1.UseShellExecute=false;
			pi1.CreateNoWindow=true;
			Process p1 = Process.Start(pi1);
			p1.WaitForExit();

			base.Uninstall (savedState);
		}

		private void DeleteShortcuts()
		{
			try
			{
				File.Delete(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
					+"\\Microsoft\\Internet Explorer\\Quick Launch\\Faster Downloader.lnk");
				File.Delete(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Trim()+"\\Faster Downloader.lnk");
			} catch{}
		}

		/// <summary>
		/// Unzips the given zip file to the specified path.
		/// </summary>
		/// <param name="strFileName">String containing name of zip to unzip</param>
		/// <param name="strExtractTo">String containing path to unzip files to</param>
		/// <returns>True if successfully extracted files</returns>
		private static bool Unzip(string strFileName, string strExtractTo)
		{
			using (Stream stream = File.OpenRead(strFileName))
				return Unzip(stream, strExtractTo);
		}

		/// <summary>
		/// Unzips files from the stream (presumably from an embedded resource, but
		/// can be any .Net stream) to the specified path.
		/// </summary>
		/// <param name="stream">Stream object pointing to zip data.</param>
		/// <param name="strPathToExtract">Path to unzip to.</param>
		/// <returns>True if successfully extracted files</returns>
		private static bool Unzip(Stream stream, string strPathToExtract)
		{

			ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(stream);   
			ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
			while ((entry = s.GetNextEntry()) != null)
			{
				string directoryName = strPathToExtract + Path.GetDirectoryName(entry.Name);
				string fileName      = Path.GetFileName(entry.Name);

				// create directory
				Directory.CreateDirectory(directoryName);

				// Don't create the file name with 0 length
				if (fileName != String.Empty)
				{
					FileStream streamWriter = File.Create(strPathToExtract + @"\" + entry.Name);

					int size;
					byte[] data = new byte[1024];
					// Read returns 0 at the end of the current entry, not the end of the whole
					// archive.
					while((size = s.Read(data, 0, data.Length)) > 0)
					{
						streamWriter.Write(data, 0, size);
					}

					streamWriter.Close();

				}

			}

			// This always returns true. Any failure throws instead and is caught by
			// RegisterFirefoxPlugin.
			return true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
