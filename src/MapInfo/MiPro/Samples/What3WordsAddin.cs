/*
 * Connects MapInfo Pro to a three-word address service. Initialize builds a ribbon tab whose
 * buttons read a clicked point, open a docked search window, open an options dialog or start the
 * help page, and it registers three MapBasic functions whose ids Unload later uses to unregister
 * them. Clicks and mouse moves reach LLToWords, which caches each address by language and point,
 * and MoveToWords pans and zooms the front map window to the point for some words. Language, API
 * key and zoom distance are copied from the user settings at construction, and the Set methods
 * write changes back to those settings and save them.
 */
using MapInfo.Types;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MapInfo.Events;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Text;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Reflection;
using System.AddIn.Pipeline;
using MapInfo.MiPro.Samples.Properties;
using What3WordsAddin;

namespace MapInfo.MiPro.Samples
{
    public class What3WordsAddin
    {
        #region base

        /// <summary>
        /// Read once when the type is first used and handed out by GetVersion.
        /// </summary>
        private static readonly string VersionString = typeof (What3WordsAddin).Assembly.GetName().Version.ToString();
        
        #endregion

        /// <summary>
        /// Set only in Initialize, so every other member expects Initialize to have run first.
        /// </summary>
        protected IMapInfoPro MapInfoApplication;
        protected IMapInfoEvents MapInfoEvent;

        /// <summary>
        /// The docked host for SearchWindowNative. It stays null until the search window is first
        /// created, and CreateSearchWindowInternal and Unload use that null to decide what to do.
        /// </summary>
        public IWindowInfo SearchWindow;
        public SearchWindow SearchWindowNative;
        /// <summary>
        /// When true, MapInfoEvent_MapWindowMouseMove writes the address under the pointer into the
        /// search box.
        /// </summary>
        public bool TrackMouseLocation;

        public IMapBasicApplication ThisApplication { get; set; }

        /// <summary>
        /// Ids returned by RegisterPublicFunction, kept so Unload can unregister exactly the
        /// functions that were registered.
        /// </summary>
        private List<int> _fcnids = new List<int>();

        private What3Words w3W = new What3Words();

        /// <summary>
        /// These three are copies taken from the settings when the add-in is constructed.
        /// SetLanguage, SetAPIKey and SetSearchDistance change both the copy and the stored
        /// setting.
        /// </summary>
        public string Language = Properties.Settings.Default.language;
        public string APIKey = Properties.Settings.Default.what3wordsapikey;
        public int MapZoomDistance = Properties.Settings.Default.mapzoomdistance;

        public IRibbonTab What3wordsTab;

        /// <summary>
        /// Maps "language:x,y" keys to addresses. The 1000 is only the starting capacity and does
        /// not limit how many entries it holds.
        /// </summary>
        private Dictionary<string, string> cachedWords = new Dictionary<string, string>(1000);
        
        /// <summary>
        /// Must run before any other instance method. It keeps the application handles, builds the
        /// ribbon tab with its four buttons, selects the tab, hooks two events and registers the
        /// public functions.
        /// </summary>
        public void Initialize(IMapInfoPro mapInfoApplication , string mbxname)
        {
            MapInfoApplication = mapInfoApplication;

            ThisApplication = MapInfoApplication.GetMapBasicApplication(mbxname);

            MapInfoEvent = MapInfoEvents.InitializeEvents(mapInfoApplication, ThisApplication);

            // for uri like pack://application:,,,/MapInfo.MiPro.Samples;component/Images/3.jpg
            UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            
            // With more than three tabs the new tab is inserted as the fourth. With five tabs, for
            // example, it lands at index 3. Otherwise it is appended at the end.
            What3wordsTab = MapInfoApplication.Ribbon.Tabs.Count > 3 ? MapInfoApplication.Ribbon.Tabs.Insert(3, "what3words", null) : MapInfoApplication.Ribbon.Tabs.Add("what3words", null);
            
            What3wordsTab.KeyTip = "H";
            var group = What3wordsTab.Groups.Add("what3words", null);

            group.IsLauncherVisible = false;
            
            // The cast gives null if the control is not a tool button, and the block below is then
            // skipped, leaving the control unconfigured.
            var infoToolButton = group.Controls.Add("W3wButton", GetMbResString("DisplayAddress"),
                ControlType.RibbonToolButton) as IRibbonToolButtonControl;
            if (infoToolButton != null)
            {
                infoToolButton.IsLarge = true;
                infoToolButton.KeyTip = GetMbResString("DisplayAddress");
                infoToolButton.ToolTip = new MapInfoRibbonToolTip
                {
                    ToolTipDescription = GetMbResString("DisplayAddress"),
                    ToolTipText = GetMbResString("TooltipText"),
                    ToolTipDisabledText = "Need to have active map window"
                };

                infoToolButton.Command=CommandAdapters.ViewToContractAdapter(new DelegateCommand(OnInfoToolButtonSelect));
                infoToolButton.CommandParameter = "Tool Button";
                // The cursor and draw mode values are passed through unchanged to the host's tool
                // handling.
                infoToolButton.Cursor = "164";
                infoToolButton.DrawMode = 34;
                infoToolButton.BModifierKeys = false;

                // The icon path is built from the location of the running assembly. PathToUri
                // returns null rather than throwing if the resulting string is not a valid URI.
                infoToolButton.LargeIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/display-address.jpg",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
                infoToolButton.SmallIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/display-address.jpg",
                      new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
            }

            var searchButton = group.Controls.Add("W3wSearch", GetMbResString("SearchAddress"),
                ControlType.RibbonButton) as IRibbonButtonControl;
            if (searchButton != null)
            {
                searchButton.IsLarge = true;
                searchButton.KeyTip = GetMbResString("SearchAddress");
                searchButton.ToolTip = new MapInfoRibbonToolTip
                {
                    ToolTipDescription = GetMbResString("SearchAddress"),
                    ToolTipText = GetMbResString("SearchAddressDes"),
                    ToolTipDisabledText = "Need to have active map window"
                };

                searchButton.Command = CommandAdapters.ViewToContractAdapter(new DelegateCommand(OnSearchToolButtonSelect));
                searchButton.CommandParameter = "Tool Button";

                searchButton.LargeIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/search-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
                searchButton.SmallIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/search-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
            }

            var optionsButton = group.Controls.Add("W3wOptions", GetMbResString("Settings"),
                ControlType.RibbonButton) as IRibbonButtonControl;
            if (optionsButton != null)
            {
                optionsButton.IsLarge = true;
                optionsButton.KeyTip = GetMbResString("SetOptions");
                optionsButton.ToolTip = new MapInfoRibbonToolTip
                {
                    ToolTipDescription = GetMbResString("SetOptions"),
                    ToolTipText = GetMbResString("SetOptions"),
                    ToolTipDisabledText = "Need to have active map window"
                };

                optionsButton.Command = CommandAdapters.ViewToContractAdapter(new DelegateCommand(OnOptionsToolButtonSelect));
                optionsButton.CommandParameter = "Tool Button";

                optionsButton.LargeIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/settings-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
                optionsButton.SmallIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/settings-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
            }

            var helpButton = group.Controls.Add("W3wHelp", GetMbResString("Help"), ControlType.RibbonButton) as IRibbonButtonControl;
            if (helpButton != null)
            {
                helpButton.IsLarge = true;
                helpButton.KeyTip = GetMbResString("FindOutMore");
                helpButton.ToolTip = new MapInfoRibbonToolTip
                {
                    ToolTipDescription = GetMbResString("Help"),
                    ToolTipText = GetMbResString("FindOutMore"),
                    ToolTipDisabledText = "Need to have active map window"
                };
                helpButton.Command = CommandAdapters.ViewToContractAdapter(new DelegateCommand(OnOptionshelpButtonSelect));
                helpButton.CommandParameter = "Tool Button";

                helpButton.LargeIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/icons8-help-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
                helpButton.SmallIcon = PathToUri(string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/icons8-help-64.png",
                    new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));
            }

            What3wordsTab.IsSelected = true;

            // Both handlers are removed again in Unload. Without that removal they would keep
            // firing after the tab is gone.
            MapInfoEvent.MapWindowMouseMove += MapInfoEvent_MapWindowMouseMove;
            MapInfoEvent.SelectedRibbonTabChanged += MapInfoEventOnSelectedRibbonTabChanged;
            // If one registration throws, the ids already added stay in _fcnids for Unload, the
            // remaining functions are not registered, and only the message is shown.
            try
            {
                _fcnids.Add(ThisApplication.RegisterPublicFunction("WGS84ToWhat3words", "WGS84ToWhat3words",
                    "Return what3Words address for WGS84 point"));
                _fcnids.Add(ThisApplication.RegisterPublicFunction("WGS84ToWhat3wordsLang", "WGS84ToWhat3wordsLang",
                    "Return what3Words address for WGS84 point"));
                _fcnids.Add(ThisApplication.RegisterPublicFunction("What3wordsToWGS84", "What3wordsToWGS84",
                    "Return WGS84 point for what3Words address"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }    
        }

        /// <summary>
        /// Shown modally, with the MapInfo main window as owner, so the options dialog stays in
        /// front of it and blocks input to it until closed.
        /// </summary>
        private void CreateOptionsWindow()
        {
            var optionsWindow = new OptionsWindow(this);
            var interopHelper = new WindowInteropHelper(optionsWindow);
            interopHelper.Owner = MapInfoApplication.MainHwnd;
            optionsWindow.ShowDialog();
        }

        public void CreateSearchWindow()
        {
            CreateSearchWindowInternal(true);
        }

        /// <summary>
        /// The first call creates the native search control, wraps it for the host and docks it.
        /// When setdockingstate is true it asks for a right-side dock that can float and has an
        /// icon. Later calls only make the existing window visible again.
        /// </summary>
        private void CreateSearchWindowInternal(bool setdockingstate)
        {
            // The coordinate system is set before the window exists so that coordinates handled
            // afterwards use the same system as the mouse and click handlers.
            MapInfoApplication.RunMapBasicCommand("set coordsys earth projection 1,104", true);

            if (SearchWindow == null)
            {
                SearchWindowNative = new SearchWindow(MapInfoApplication,MapInfoEvent,this);
                
                
                var views = FrameworkElementAdapters.ViewToContractAdapter(SearchWindowNative);
                // The control is wrapped in a native handle contract so the docking manager can
                // host it.
                var cont = new NativeHandleContractInsulator(views);
            
                
                var props = new List<KeyValuePair<string, string>>();
                if (setdockingstate)
                {
                    props.Add(new KeyValuePair<string, string>("State", "Docked"));
                    props.Add(new KeyValuePair<string, string>("SideInDockedMode", "Right"));
                    props.Add(new KeyValuePair<string, string>("CanFloat", "True"));

                    props.Add(new KeyValuePair<string, string>("Icon",
                        string.Format("pack://addinorigin:,,,/file:///{0};component/Properties/search-64.png",
                            new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath)));
                }
                    
                SearchWindow = MapInfoApplication.DockingManager.DockUserControl(cont, GetMbResString("SearchAddressDes"), props);
                // Closing the window hides it rather than destroying it, so SearchWindow stays
                // non-null and later calls only set Visible.
                SearchWindow.IsHideOnCloseButton = true;
            }
            else
                SearchWindow.Visible = true;    
        }

        /// <summary>
        /// Runs on every ribbon tab change. Only tab ids beginning with "w3w" open the search
        /// window, and they open it without docking properties.
        /// </summary>
        private void MapInfoEventOnSelectedRibbonTabChanged(object sender, string s)
        {
            if (s.StartsWith("w3w"))
            {
                CreateSearchWindowInternal(false);              
            }
        }
        
        
        public void SetLanguage(string lang)
        {
            Language = lang;
            Properties.Settings.Default.language = Language;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A null key is ignored. An empty string is accepted and saved.
        /// </summary>
        public void SetAPIKey(string apikey)
        {
            if (apikey!=null)
            {
                APIKey = apikey;
                Properties.Settings.Default.what3wordsapikey = APIKey;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Zero is replaced by 100 before saving. Any other value, including a negative one, is
        /// stored as given: 250 stays 250, while 0 becomes 100.
        /// </summary>
        public void SetSearchDistance(int searchDistance)
        {
            if (searchDistance != 0)
            {
                MapZoomDistance = searchDistance;
                Properties.Settings.Default.mapzoomdistance = MapZoomDistance;
                Properties.Settings.Default.Save();
            }
            else
            {
                MapZoomDistance = 100;
                Properties.Settings.Default.mapzoomdistance = MapZoomDistance;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Runs on every mouse move but returns at once unless TrackMouseLocation is set. The box
        /// is updated only when the search window exists, is visible and an address was returned.
        /// </summary>
        private void MapInfoEvent_MapWindowMouseMove(object sender, MouseMoveEventArgs e)
        {
            if (TrackMouseLocation)
            {
                MapInfoApplication.RunMapBasicCommand("set coordsys earth projection 1,104", true);

                // X is passed as longitude and Y as latitude. Passing null as the language makes
                // LLToWords use the stored language setting.
                var words = LLToWords(e.MapCoordinate.X, e.MapCoordinate.Y, null);

                if (SearchWindowNative != null && !string.IsNullOrEmpty(words))
                {
                    if (SearchWindow != null && SearchWindow.Visible)
                    {
                        SearchWindowNative.Box.Text = words;
                    }
                }
            }
        }

        /// <summary>
        /// Runs in the reverse order of Initialize. Events are unhooked first so no handler runs
        /// while the tab and window are being torn down, then the functions are unregistered and
        /// the list is cleared.
        /// </summary>
        public void Unload()
        {      
            MapInfoEvent.MapWindowMouseMove -= MapInfoEvent_MapWindowMouseMove;
            MapInfoEvent.SelectedRibbonTabChanged -= MapInfoEventOnSelectedRibbonTabChanged;
            
            
            foreach (int t in _fcnids)
            {               
                ThisApplication.UnregisterPublicFunction(t);
            }
            _fcnids.Clear();

            if (MapInfoApplication != null)
            {
                if (What3wordsTab != null) MapInfoApplication.Ribbon.Tabs.Remove(What3wordsTab);

                if (SearchWindow != null) SearchWindow.Close(false);
            }
        }

        /// <summary>
        /// Returns false, and leaves the map unchanged, when WordsToGeometry fails. Otherwise it
        /// centers the front window, passes the square to ShowRect and zooms.
        /// </summary>
        public bool MoveToWords(string words)
        {
            var center = new Wgs84Point(0, 0);
            var leftBottom = new Wgs84Point(0, 0);
            var rightTop = new Wgs84Point(0,0);

            // Only the first two characters of Language are passed, so "en-GB" is sent as "en".
            // The three points are filled in by reference.
            var result= w3W.WordsToGeometry(words, Language.Substring(0, 2), ref center, ref leftBottom, ref rightTop);
            if (!result)
                return false;
            
            MapInfoApplication.RunMapBasicCommand(string.Format("set map Window FrontWindow() center ({0}, {1})",
                center.Longitude.ToString(CultureInfo.InvariantCulture),
                center.Latitude.ToString(CultureInfo.InvariantCulture)), true);
          
                // ShowRect takes six strings in this order: center, right-top corner, then
                // left-bottom corner, each as longitude followed by latitude. Invariant culture
                // keeps a dot as the decimal separator whatever the user's locale.
                ThisApplication.CallMapBasicSubroutine("ShowRect", 
                new string[] { 
                    center.Longitude.ToString(CultureInfo.InvariantCulture),
                    center.Latitude.ToString(CultureInfo.InvariantCulture),

                    rightTop.Longitude.ToString(CultureInfo.InvariantCulture), 
                    rightTop.Latitude.ToString(CultureInfo.InvariantCulture), 

                    leftBottom.Longitude.ToString(CultureInfo.InvariantCulture),
                    leftBottom.Latitude.ToString(CultureInfo.InvariantCulture)
                });


            // The zoom is MapZoomDistance in meters, 100 by default, applied after the center has
            // been set.
            MapInfoApplication.RunMapBasicCommand(string.Format("Set Map Window frontwindow() Zoom {0} Units \"m\"",MapZoomDistance), true);

            return true;
        }

        public string LLToWords(double x, double y, string lang)
        {
            // The stored language defaults to "en". Only its first two characters are used, unless
            // the caller passes its own language.
            var language = Properties.Settings.Default.language.Substring(0, 2);
            if (!string.IsNullOrEmpty(lang))
            {
                language = lang;
            }

            // For language "en", x = -0.1 and y = 51.5 the key is "en:-0.1,51.5". The same point
            // asked for in another language gets its own entry.
            var key = $"{language}:{x},{y}";

            if (!cachedWords.TryGetValue(key, out string words))
            {
                // The arguments go latitude first, so y comes before x here.
                words = w3W.LatLonToWords(y, x, language);
                // Every result, from the cache or fresh, starts with "///". Code that compares or
                // parses the returned text has to allow for this prefix. Failures and the
                // missing-key message are not cached, so the point is asked for again.
                words = "///" + words;
                if (words != "///" && words != "///Add API Key to Settings") cachedWords[key] = words;
            }

            return words;
        }

        /// <summary>
        /// Returns false, with both coordinates 0, when the service gives no point for the words.
        /// </summary>
        public bool WordsToLL(string words, out double x, out double y)
        {
            // This uses the Language field, while LLToWords reads the stored setting. Both are
            // taken to be at least two characters long.
            var wgs84Point = w3W.WordsToWgs84Point(words, Language.Substring(0, 2));
            x = wgs84Point?.Longitude ?? 0;
            y = wgs84Point?.Latitude ?? 0;

            return wgs84Point != null;
        }

        /// <summary>
        /// Any exception during parsing gives null, so a bad icon path leaves the icon unset
        /// instead of stopping Initialize.
        /// </summary>
        private static Uri PathToUri(string uri)
        {
            try
            {
                return new Uri(uri, UriKind.RelativeOrAbsolute);
            }

            catch (Exception)
            {
                return null;
            }
        }

        private void OnSearchToolButtonSelect(object param)
        {
            CreateSearchWindow();
        }

        private void OnOptionsToolButtonSelect(object param)
        {
            CreateOptionsWindow();
        }

        private void OnOptionshelpButtonSelect(object param)
        {
            System.Diagnostics.Process.Start("https://developer.what3words.com/tutorial/installing-the-mapinfo-plugin/");
                      
        }

        /// <summary>
        /// Reads the clicked point from the tool command, looks up its address, copies the address
        /// to the clipboard and reports it in the search window or in a notification.
        /// </summary>
        private void OnInfoToolButtonSelect(object param)
        {
            MapInfoApplication.RunMapBasicCommand("set coordsys earth projection 1, 104", true);

            var clickX = MapInfoApplication.EvalMapBasicCommand("Format$(commandinfo(1),\"#.############\")");
            var clickY = MapInfoApplication.EvalMapBasicCommand("Format$(commandinfo(2),\"#.############\")");

            var words = LLToWords(Convert.ToDouble(clickX), Convert.ToDouble(clickY), null);
            // The text is copied before the missing-key check, so the "///Add API Key to Settings"
            // text can also reach the clipboard.
            System.Windows.Clipboard.SetText(words);
            
            
            if (SearchWindowNative != null && !string.IsNullOrEmpty(words))
            {
                if (SearchWindow != null && SearchWindow.Visible)
                {
                    // When the search window is visible and no key is set, only the key notice is
                    // shown and the coordinate notification below is skipped. In every other case
                    // the coordinate notification is shown.
                    if (words == "///Add API Key to Settings")
                    {
                        MapInfoApplication.ShowNotification(new NotificationObject
                        {
                            Message = "Add API Key to Settings",
                            Title = GetMbResString("W3WAddress"),
                            Type = NotificationType.Info,
                            TimeToShow = 10000
                        });
                        return;
                    }
                    else
                    {
                        // Reached only when the search window exists and is visible. The address
                        // is added to the search window before the notification is shown.
                        SearchWindowNative.Add3Words(words);
                    }                
                }
            }


            MapInfoApplication.ShowNotification(new NotificationObject
            {
                Message = $"X: {clickX}\nY: {clickY}\n {words}",
                Title = GetMbResString("W3WAddress"),
                Type = NotificationType.Info,
                TimeToShow = 10000
            });            
        }

        /// <summary>
        /// Resource names carry an "MB_" prefix, so "Help" is looked up as "MB_Help". A missing
        /// entry gives an empty string instead of null.
        /// </summary>
        public static string GetMbResString(string stringDefine) =>
            MapInfo.MiPro.Samples.Properties.Resources.ResourceManager.GetString("MB_" + stringDefine) ?? string.Empty;
        
        public static string GetVersion() => VersionString;
    }
}
