/*
 * At install commit, finds the path of ceappmgr.exe in the registry, builds a list of quoted .ini
 * paths under the install target directory from the PSELLER, SQLCE and NETCF parameters, and
 * launches that program with them; if the registry key is absent it shows a message box instead.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;

namespace CustomInstaller
{
	[RunInstaller(true)]
	public class CustomInstaller : Installer
	{
		private System.ComponentModel.IContainer components;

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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public CustomInstaller()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void Commit(IDictionary savedState)
		{
			// Call the base class's method first.
			base.Commit (savedState);

			// Grab the location of ActiveSync.
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\microsoft\\windows\\currentversion\\app paths\\ceappmgr.exe");
			if (rk != null) 
			{
				string PocketLoc = null;
				// A null name reads the key's default value, which holds the executable path.
				object locValue = rk.GetValue(null);
				rk.Close();
				if (locValue != null)
				{
					PocketLoc = locValue.ToString();
				}
				// Each selected file appends the target directory plus its name and a closing
				// quote, so targetdir C:\App\ with only SQLCE yields ` "C:\App\SqlCE.ini"`.
				string SourcePath = " \"" + Context.Parameters["targetdir"]; // reference the source path of the install file from the cmd line

				// Generate the arguments string
				string Arguments = "";
				bool bPSELLER;
				bool bSQLCE;
				bool bNETCF;
				// A parameter counts as unselected only when it is an empty string.
				bPSELLER = Context.Parameters["PSELLER"] != string.Empty;
				bSQLCE = Context.Parameters["SQLCE"] != string.Empty;
				bNETCF = Context.Parameters["NETCF"] != string.Empty;
				if(bPSELLER){Arguments = Arguments + SourcePath + "Pocket Seller.ini\"";}
				if(bSQLCE){Arguments = Arguments + SourcePath + "SqlCE.ini\"";}
				if(bNETCF){Arguments = Arguments + SourcePath + "NetCF.ini\"";}
				// Call ceappmgr.exe
				if (PocketLoc != null) 
				{
					System.Diagnostics.Process proc = new System.Diagnostics.Process();
					proc.StartInfo.FileName = PocketLoc;
					proc.StartInfo.Arguments = Arguments;
					// The process is started without waiting for it to exit.
					proc.Start();
					proc.Dispose();
				}
			}
			else 
			{
				MessageBox.Show("Brak zainstalowanej aplikacji ActiveSync!");
			}
		}
	}
}
