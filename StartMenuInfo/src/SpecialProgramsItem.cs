/*
 * Starts a special start-menu item in one of three ways chosen by its PopMenuType. Control-panel
 * items and items with an argument go through CLIDelegate.MenuShell, and every other item goes
 * through Process.Start on strPath.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Diagnostics;
using System.Windows;
namespace StartMenuInfo
{
    //操作类型
    public enum MenuType
    {
        NORMAL_MENU_TYPE,//正常菜单
        CONTROL_PANEL_TYPE,//控制面板
        EXECUTE_ARGUMENT//带启动参数的文件
    }


    public class SpecialProgramsItem : ProgramsItem
    {
        public override bool Excute()
        {
            if (this.PopMenuType == MenuType.CONTROL_PANEL_TYPE)
             {
                 return CLIDelegate.MenuShell.ExcuteControlPanelItem(strPath);
             }
            else if (this.PopMenuType == MenuType.EXECUTE_ARGUMENT)
            {
                return CLIDelegate.MenuShell.ExcuteArgumentItem(strPath, ExeArgument);
            }
            else
            {
                try
                {
                    // Any exception gives false, and so does a null result, which Process.Start
                    // returns when it starts no new process.
                    return (System.Diagnostics.Process.Start(this.strPath) != null);
                }
                catch (Exception er)
                {
                    er.ToString();
                    return false;
                }
            }
        }
    }
}
