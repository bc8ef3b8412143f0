/*
 * Dockable search panel for the host application: the user types a three-word address, presses the
 * button, and the add-in moves the front map to it, with successful addresses kept in a
 * most-recent-first list. Keyboard input arrives through the host's KeyPressed event, hooked when
 * the control loads and unhooked when it unloads, because the panel does not own the keyboard when
 * docked or floating as a tool window. The handler re-dispatches clipboard, undo/redo, arrow and
 * Tab keys to the focused WPF element itself. Focus is kept in step with the host docking manager
 * so the panel becomes its active window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MapInfo.Events;
using MapInfo.Types;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Text;

namespace MapInfo.MiPro.Samples
{
    #region SampleWindow
    [Serializable()]
    public partial class SearchWindow : UserControl
    {
        #region Constructors

        public static SearchWindow Instance;
        private readonly IMapInfoPro _mapInfoApplication;
        private readonly IMapInfoEvents _events;
        private What3WordsAddin _what3WordsAddin;
       

        /// <summary>
        /// Resource names are prefixed with "MB_"; a missing resource yields an empty string rather
        /// than null.
        /// </summary>
        public static string GetMbResString(string stringDefine)
        {
            return String.Concat(Properties.Resources.ResourceManager.GetString("MB_" + stringDefine));
        }

        public SearchWindow(IMapInfoPro mapInfoApplication, IMapInfoEvents events, What3WordsAddin what3WordsAddin)
        {
            InitializeComponent();

            _mapInfoApplication = mapInfoApplication;
            _what3WordsAddin = what3WordsAddin;
  
            // Store the sample window instance
            Instance = this;
            _events = events;
    
            this.Loaded += new RoutedEventHandler(SearchWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(SearchWindow_Unloaded);

            // RecentWords is a field initializer, so it already exists here; binding it as
            // ItemsSource makes later inserts and removals show in the list.
            RecentWordsBox.ItemsSource = RecentWords;
           
            // The button icon is loaded from a file beside the add-in assembly, not from embedded
            // resources.
            BitmapImage moveto = new BitmapImage(new Uri(System.IO.Path.Combine(AssemblyDirectory, "Properties/search_on.png"), UriKind.RelativeOrAbsolute));          
            MoveToImage.Source = moveto;
        }

        #region Properties & Commands
        public ObservableCollectionEx<string> RecentWords = new ObservableCollectionEx<string>();
        #endregion

        // Remove event handlers
        void SearchWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_events != null)
            {
                _events.KeyPressed -= evt_KeyPressed;            
            }
        }
        #endregion

        // Called when the view gains focus        
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Only reassigns when the host's active window differs, avoiding a redundant switch
            // each time focus moves inside the panel.
            if (_what3WordsAddin.SearchWindow != null && _mapInfoApplication.DockingManager.ActiveWindow != _what3WordsAddin.SearchWindow)
            {
                _mapInfoApplication.DockingManager.ActiveWindow = _what3WordsAddin.SearchWindow;                         
            }                                     
        }


        void SearchWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be hooked in the Loaded event or the MapInfoApplication won't exist yet when the view is created in a MiPro session
            if (_events != null)
            {
                _events.KeyPressed += evt_KeyPressed;               
            }

            // Give the dialog focus
            FocusManager.SetFocusedElement(this, Box);
        }

        #region Event Handlers

        /// <summary>
        /// Events carrying a null Window are not filtered out; only events naming another window
        /// are ignored.
        /// </summary>
        void evt_KeyPressed(object sender, KeyBoardEventArgs e)
        {
            // Make sure this is the search window.
            if (e.Window != null && !e.Window.Equals(_what3WordsAddin.SearchWindow))
            {
                return;
            }

            // Handle cut/copy/paste in textboxes on the event because this view doesn't own the keyboard
            // when it is a tool window or drag-docked window.

            // Try to get a keyboard target.
            IInputElement focusedElement = Keyboard.FocusedElement;

            // There isn't any, so handle view navigation ourselves.
            if (focusedElement == null)
            {
                // Move to the next element if we've got one.
                if (e.Key == Key.Tab)
                {
                    // With nothing focused, Tab puts focus on the first element; the event is
                    // marked handled only if that actually gave something focus.
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

                    if (Keyboard.FocusedElement != null)
                    {
                        // Signal that we've handled the event if the focus was updated.
                        e.Handled = true;
                    }
                }

                return;
            }

            // While the view doesn't own the keyboard, pass the event on to the focused element ourselves.
            e.Handled = true;

            // Each shortcut needs either Ctrl key held; a plain letter falls through every check
            // to the final branch and is left unhandled. Undo and redo are bound to Ctrl+U and
            // Ctrl+R.
            if (e.Key == Key.X)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ApplicationCommands.Cut.Execute(null, focusedElement);
                    return;
                }
            }

            if (e.Key == Key.C)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ApplicationCommands.Copy.Execute(null, focusedElement);
                    return;
                }
            }

            if (e.Key == Key.V)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ApplicationCommands.Paste.Execute(null, focusedElement);
                    return;
                }
            }

            if (e.Key == Key.U)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ApplicationCommands.Undo.Execute(null, focusedElement);
                    return;
                }
            }

            if (e.Key == Key.R)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ApplicationCommands.Redo.Execute(null, focusedElement);
                    return;
                }
            }

            // Handle navigation/selection events 
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down ||
                      e.Key == Key.Home || e.Key == Key.End)
            {
                // raise the event on the focused element
                focusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(focusedElement as System.Windows.Media.Visual), 0, e.Key) { RoutedEvent = Keyboard.KeyDownEvent });
                return;
            }

            // Shift+Tab moves focus backwards, plain Tab forwards, starting from the element that
            // has focus.
            if (e.Key == Key.Tab)
            {
                TraversalRequest direction = new TraversalRequest(
                    (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next);

                UIElement uiElement = Keyboard.FocusedElement as UIElement;
                if (uiElement != null)
                {
                    uiElement.MoveFocus(direction);
                }
            }

            else
            {
                // The keypress hasn't been handled.
                e.Handled = false;
            }
        }
        #endregion

        /// <summary>
        /// The sender and event arguments are never read, so the double-click handler can call this
        /// with null.
        /// </summary>
        private void MoveToButton_Click(object sender, RoutedEventArgs e)
        {
            if (_mapInfoApplication.DockingManager.FrontDocumentWindow == null)
            {
                MessageBox.Show("No Map Window", "what3words", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            try
            {
                // Ideographic separators are turned into full stops, and writing back to Box.Text
                // means the user sees the normalised form.
                Box.Text = Box.Text.Replace('・', '.');
                Box.Text = Box.Text.Replace('。', '.');
                string[] address = Box.Text.Split('.');
                // Space-separated input is accepted only when splitting on dots does not give
                // three parts and splitting on spaces gives exactly three; for example "alpha beta
                // gamma" becomes alpha, beta, gamma and is looked up as "alpha.beta.gamma".
                if (address.Length != 3 && Box.Text.Contains(" "))
                {
                    string[] address2 = Box.Text.Split(' ');
                    if(address2.Length == 3)
                    {
                        address = address2;
                    }
                }
                // The missing-key notice does not return, so the length check and lookup still run
                // afterwards.
                if (TestForNullOrEmpty(Properties.Settings.Default.what3wordsapikey) == true)
                {
                    MessageBox.Show("Add API Key into settings", "what3words");
                }

                if (address.Length != 3)
                {
                    MessageBox.Show("Input needs to be 3 words separated by '.'", "what3words", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                    return;
                }
                else
                {
                    // Only addresses the add-in could move to are added to the recent list;
                    // failures show a message instead.
                    if (_what3WordsAddin.MoveToWords(String.Join(".", address)))
                    {
                        Add3Words(String.Join(".", address));
                    }
                    else
                    {
                        MessageBox.Show("No location found for " + String.Join(".", address), "what3words", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    }
                }                             
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "what3words");
            }
        }

        private bool TestForNullOrEmpty(string s)
        {
            // Same result as String.IsNullOrEmpty.
            return ((s == null) || (s == String.Empty));
        }

        /// <summary>
        /// Keeps the list free of duplicates and most recent first: with ["b", "a"], adding "a"
        /// removes it and reinserts it, giving ["a", "b"].
        /// </summary>
        public void Add3Words(string words)
        {
            if (RecentWords.Contains(words) == true)
            {
                RecentWords.Remove(words);
            }
            RecentWords.Insert(0, words);
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI whose path is escaped, so it is unescaped before taking
                // the directory; for example "%20" becomes a space.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        private void RecentWordsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting an entry only fills the text box; a double-click also runs the lookup.
            if (RecentWordsBox.SelectedItem != null)
            {
                Box.Text = RecentWordsBox.SelectedItem.ToString();
            }
        }

        private void RecentWordsBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (RecentWordsBox.SelectedItem != null)
            {
                Box.Text = RecentWordsBox.SelectedItem.ToString();
                MoveToButton_Click(this, null);
            }
        }
    }
    #endregion
}
