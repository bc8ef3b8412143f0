// Stands in for MapInfo Pro's MapInfo.Types.dll: only the members that the add-in calls. MapInfo Pro
// itself implements these interfaces and hands them to the add-in; on a MapInfo Pro machine the
// real DLL takes the place of this one.
using System;
using System.AddIn.Contract;
using System.Collections.Generic;
using System.Windows.Input;

namespace MapInfo.Types
{
    public interface IMapInfoPro
    {
        IntPtr MainHwnd { get; }
        IRibbon Ribbon { get; }
        IDockingManager DockingManager { get; }
        IMapBasicApplication GetMapBasicApplication(string mbxname);
        void RunMapBasicCommand(string command, bool interactive);
        string EvalMapBasicCommand(string expression);
        void ShowNotification(NotificationObject notification);
    }

    public interface IMapBasicApplication
    {
        int RegisterPublicFunction(string functionName, string publicName, string description);
        void UnregisterPublicFunction(int functionId);
        void CallMapBasicSubroutine(string name, string[] arguments);
    }

    public interface IDockingManager
    {
        IWindowInfo ActiveWindow { get; set; }
        IWindowInfo FrontDocumentWindow { get; }
        IWindowInfo DockUserControl(NativeHandleContractInsulator control, string title, List<KeyValuePair<string, string>> properties);
    }

    public interface IWindowInfo
    {
        bool Visible { get; set; }
        bool IsHideOnCloseButton { get; set; }
        void Close(bool prompt);
    }

    /// <summary>
    /// Carries a WPF control's contract across the add-in boundary to the docking manager.
    /// </summary>
    public class NativeHandleContractInsulator
    {
        public NativeHandleContractInsulator(INativeHandleContract contract)
        {
            Contract = contract;
        }

        public INativeHandleContract Contract { get; }
    }

    public enum NotificationType
    {
        Info
    }

    public class NotificationObject
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public NotificationType Type { get; set; }
        public int TimeToShow { get; set; }
    }

    public class MouseMoveEventArgs : EventArgs
    {
        public System.Windows.Point MapCoordinate { get; set; }
    }

    public class KeyBoardEventArgs : EventArgs
    {
        public IWindowInfo Window { get; set; }
        public Key Key { get; set; }
        public bool Handled { get; set; }
    }
}
