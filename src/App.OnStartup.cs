/*
 * On startup, runs the base startup and ExeConfigInit.init, then deletes a leftover file with a
 * fixed name from the working directory if it exists.
 */
using System.IO;
using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ExeConfigInit.init();
            if (File.Exists("酷熊Temp.dll"))
            {
                File.Delete("酷熊Temp.dll");
            }
        }
    }
}
