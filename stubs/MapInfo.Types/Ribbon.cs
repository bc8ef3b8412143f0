// Stands in for the ribbon types of MapInfo Pro's MapInfo.Types.dll: only the members that the
// add-in calls. MapInfo Pro builds the ribbon; on a MapInfo Pro machine the real DLL takes the
// place of this one.
using System;
using System.Windows.Input;

namespace MapInfo.Types
{
    public interface IRibbon
    {
        IRibbonTabCollection Tabs { get; }
    }

    public interface IRibbonTabCollection
    {
        int Count { get; }
        IRibbonTab Add(string name, string caption);
        IRibbonTab Insert(int index, string name, string caption);
        bool Remove(IRibbonTab tab);
    }

    public interface IRibbonTab
    {
        string KeyTip { get; set; }
        bool IsSelected { get; set; }
        IRibbonGroupCollection Groups { get; }
    }

    public interface IRibbonGroupCollection
    {
        IRibbonGroup Add(string name, string caption);
    }

    public interface IRibbonGroup
    {
        bool IsLauncherVisible { get; set; }
        IRibbonControlCollection Controls { get; }
    }

    public interface IRibbonControlCollection
    {
        IRibbonControl Add(string name, string caption, ControlType type);
    }

    public enum ControlType
    {
        RibbonButton,
        RibbonToolButton
    }

    public interface IRibbonControl
    {
    }

    public interface IRibbonButtonControl : IRibbonControl
    {
        bool IsLarge { get; set; }
        string KeyTip { get; set; }
        MapInfoRibbonToolTip ToolTip { get; set; }
        ICommand Command { get; set; }
        object CommandParameter { get; set; }
        Uri LargeIcon { get; set; }
        Uri SmallIcon { get; set; }
    }

    public interface IRibbonToolButtonControl : IRibbonButtonControl
    {
        string Cursor { get; set; }
        int DrawMode { get; set; }
        bool BModifierKeys { get; set; }
    }

    public class MapInfoRibbonToolTip
    {
        public string ToolTipDescription { get; set; }
        public string ToolTipText { get; set; }
        public string ToolTipDisabledText { get; set; }
    }

    /// <summary>
    /// Hands a command to the ribbon. In this stand-in the ribbon takes the command itself.
    /// </summary>
    public static class CommandAdapters
    {
        public static ICommand ViewToContractAdapter(ICommand command)
        {
            return command;
        }
    }
}
