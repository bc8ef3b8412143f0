/*
 * Holds a process-wide set of on/off switches, one per host event or behaviour, kept in static
 * properties so any code can read or change them without an instance. The static constructor runs
 * once before the first access and sets the starting values. Every switch starts on except
 * IgnoreEventsForToolWindows, which starts off. Changes made at run time last for the life of the
 * process and are not written back anywhere in this class.
 */
using System.Runtime.CompilerServices;

namespace MapInfo.MiPro.Samples
{
    public class Options
    {
        /// <summary>
        /// Every property is given an explicit value here, so changing a default means editing this
        /// list as well as adding the property.
        /// </summary>
        static Options()
        {
            FrontWindowChanged = true;
            HelpExecuted = true;
            LayerSelectionChanged = true;
            LayerUpdated = true;
            LayoutFrameChanged = true;
            LayoutSelectionChanged = true;
            NotificationClicked = true;
            SelectionChanged = true;
            SelectedRibbonTabChanged = true;
            TableClosed = true;
            TableOpened = true;
            WindowCreated = true;
            WindowActivated = true;
            WindowClosed = true;
            WindowChanged = true;
            WinFocusChanged = true;
            WindowShowing = true;
            WindowStateChanged = true;
            PreviewWindowClosing = true;
            MapDraw = true;
            // The two Ignore switches are the only ones in this class phrased as exclusions rather
            // than as events to react to.
            IgnoreEventsForMsgWindow = true;
            // The only switch that starts false.
            IgnoreEventsForToolWindows = false;
            TableRenamed = true;
            MapMouseDoubleClick = true;
            ToolChanged = true;
        }

        public static bool FrontWindowChanged { get; set; }

        public static bool HelpExecuted { get; set; }

        public static bool LayerSelectionChanged { get; set; }
        public static bool LayerUpdated { get; set; }

        public static bool LayoutFrameChanged { get; set; }
         
        public static bool LayoutSelectionChanged { get; set; }

        public static bool NotificationClicked { get; set; }

        public static bool SelectionChanged { get; set; }

        public static bool SelectedRibbonTabChanged { get; set; }

        public static bool TableClosed { get; set; }

        public static bool TableOpened { get; set; }

        public static bool WindowCreated { get; set; }

        public static bool WindowActivated { get; set; }

        public static bool WindowClosed { get; set; }

        public static bool WindowChanged { get; set; }

        public static bool WinFocusChanged { get; set; }

        public static bool WindowShowing { get; set; }

        public static bool WindowStateChanged { get; set; }

        public static bool MapDraw { get; set; }

        public static bool PreviewWindowClosing { get; set; }

        public static bool IgnoreEventsForMsgWindow { get; set; }

        public static bool IgnoreEventsForToolWindows { get; set; }

        public static bool TableRenamed { get; set; }

        public static bool MapMouseDoubleClick { get; set; }

        public static bool ToolChanged { get; set; }
    }
}
