// Stands in for the events of MapInfo Pro's MapInfo.Types.dll: only the members that the add-in
// calls. MapInfo Pro raises these events; on a MapInfo Pro machine the real DLL takes the place of
// this one.
using System;
using MapInfo.Types;

namespace MapInfo.Events
{
    public interface IMapInfoEvents
    {
        event EventHandler<MouseMoveEventArgs> MapWindowMouseMove;
        event EventHandler<string> SelectedRibbonTabChanged;
        event EventHandler<KeyBoardEventArgs> KeyPressed;
    }

    public static class MapInfoEvents
    {
        /// <summary>
        /// Gives the events of one MapBasic application. Nothing raises them in this stand-in.
        /// </summary>
        public static IMapInfoEvents InitializeEvents(IMapInfoPro mapInfoApplication, IMapBasicApplication application)
        {
            return new ApplicationEvents();
        }

        private class ApplicationEvents : IMapInfoEvents
        {
            public event EventHandler<MouseMoveEventArgs> MapWindowMouseMove;
            public event EventHandler<string> SelectedRibbonTabChanged;
            public event EventHandler<KeyBoardEventArgs> KeyPressed;
        }
    }
}
