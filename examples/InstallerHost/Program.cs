using System.Collections;
using System.Configuration.Install;

namespace InstallerHost
{
    // The setup host's part: parameters from the command line (/targetdir=... /PSELLER=... /SQLCE=... /NETCF=...),
    // then Install and Commit with one state dictionary.
    static class Program
    {
        static void Main(string[] args)
        {
            var installer = new CustomInstaller.CustomInstaller();
            installer.Context = new InstallContext(null, args);
            var savedState = new Hashtable();
            installer.Install(savedState);
            installer.Commit(savedState);
        }
    }
}
