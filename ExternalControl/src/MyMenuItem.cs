/*
 * A menu item that also carries a file path. SpecialProgramControl fills strPath, and the click
 * handler of that control starts the file at that path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Windows.Interop;

using Microsoft.Win32;


namespace ExternalControl
{
    public class MyMenuItem : MenuItem
    {
        public MyMenuItem()
        {
            
        }

        public string strPath;
    }
}
