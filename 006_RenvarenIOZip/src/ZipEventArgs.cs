#region using ...
#endregion

namespace Renvaren.IO.Zip
{
    /// <summary>Notification about progress.</summary>
    public delegate void ProgressDelegate(object sender, string fileName, int percent);
    /// <summary>Notification about requested password.</summary>
    public delegate void PasswordRequiredHandler(object sender, PasswordEventArgs e);
    
	
} // namespace Renvaren.IO.Zip
