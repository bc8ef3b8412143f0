/*
 * Settings dialog that shows the stored API key and language and passes the user's choices to the
 * add-in. The constructor fills both controls from stored settings, and a language change takes
 * effect on the add-in as soon as the selection changes. The key is handed over only when the
 * submit button is pressed, which also closes the dialog with a positive result.
 */
using System.Windows;
using System.Windows.Controls;

namespace MapInfo.MiPro.Samples
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// Points at the most recently constructed dialog; each new instance replaces it.
        /// </summary>
        public static OptionsWindow Instance;
        private What3WordsAddin _what3WordsAddin;

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsWindow"/> class.
        /// </summary>
        public OptionsWindow(What3WordsAddin what3WordsAddin)
        {
            InitializeComponent();
            // The add-in is stored before the combo box text is set, so any selection change
            // raised by that assignment already reaches the add-in.
            _what3WordsAddin = what3WordsAddin;
            Instance = this;
            APIKeyBox.Text = Properties.Settings.Default.what3wordsapikey;
            // Stored language is lowercased to match the combo box items; if no item matches,
            // SelectedItem stays null and the add-in is not told.
            LanguageComboBox.Text = Properties.Settings.Default.language.ToLower();          
            if (_what3WordsAddin != null)
            {
                // The language is only pushed when the text matched a real item, so an unknown
                // stored value never reaches the add-in.
                if (LanguageComboBox.SelectedItem != null)
                {
                    _what3WordsAddin.SetLanguage(LanguageComboBox.Text);
                }
            }
        }

        private void LanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_what3WordsAddin != null)
            {
                // Items are ComboBoxItem instances, and their Content text is the language value
                // passed on.
                ComboBoxItem comboBoxItem = LanguageComboBox.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    _what3WordsAddin.SetLanguage(comboBoxItem.Content.ToString());
                }
            }
        }

        private void buttonSubmit_Click(object sender, RoutedEventArgs e)
        {
            string apiKey = APIKeyBox.Text;
            if (apiKey != null)
            {
                // The key goes to the add-in, which decides what to do with it; the dialog itself
                // does not save it.
                _what3WordsAddin.SetAPIKey(apiKey);
            }

            DialogResult = true;
            Close();
        }
    }
}
