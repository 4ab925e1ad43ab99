/*
 * Progress window driven by a registered window message. The constructor registers the same
 * message string StatCheck uses, loads a language resource dictionary and takes its title from the
 * registry. Window_SourceInitialized hooks MessageProc into the window's messages. There wParam
 * selects the status and lParam carries a byte count.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Globalization;

namespace LMLiveUpdate
{
    public partial class MainWindow : Window
    {
        private const string APP_REG_PATH = @"SOFTWARE\OEM\Launch Manager";

        /// <summary>
        /// Status codes carried in wParam; the numbers must stay equal to those in StatCheck's copy
        /// of this enum, which posts them.
        /// </summary>
        private enum PROGRESS_STATUS
        {
            MAXIMUN = 0,
            VALUE = 1,
            DONE = 2,
            FAIL = 3,
        }
        private uint cMsg;
        private double pMax;
        private double pValue;

        public MainWindow()
        {
            // RegisterWindowMessage returns the same number for the same string, so this matches
            // the cMsg that StatCheck registers.
            cMsg = Library.NativeMethods.RegisterWindowMessage("LMLiveUpdate-{B78D1205-09BB-4088-9A12-1A7D025FAADB}");
            InitializeComponent();
            ResourceDictionary r = null;
            try
            {
                // Uses the parent culture name: e.g. de-DE gives de and loads MUI/de.xaml from the
                // Setup assembly. Any failure falls back to en.xaml in this assembly.
                r = Application.LoadComponent(new System.Uri(@"/Setup;component/MUI/" + CultureInfo.CurrentUICulture.Parent.Name + ".xaml", System.UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
                r = Application.LoadComponent(new System.Uri(@"/LMLiveUpdate;component/MUI/en.xaml", System.UriKind.Relative)) as ResourceDictionary;
            }
            // Replaces all application resources, which is where MUI_Fail is looked up on failure.
            Application.Current.Resources = r;
            //App Title
            string szAppName = Library.CSMethods.RegistryGetString(APP_REG_PATH, "Product_Name");
            // A missing registry value leaves the title unchanged.
            if (szAppName != null)
                this.textblock_MainTitle.Text = szAppName + " Update";
        }

        private void Window_SourceInitialized(object sender, System.EventArgs e)
        {
            // Get the Handle for the window
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Get the source of the Windows Messages.
            HwndSource main = HwndSource.FromHwnd(helper.Handle);
            // Add the hook to the handler for preprocessing.
            main.AddHook(new HwndSourceHook(MessageProc));

        }

        private System.IntPtr MessageProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == cMsg)
            {
                long num = wParam.ToInt64();
                // Only codes 0 to 3 are handled; other values of this message are ignored.
                if (num >= (int)PROGRESS_STATUS.MAXIMUN && num <= (int)PROGRESS_STATUS.FAIL)
                {
                    switch (num)
                    {
                        case (long)PROGRESS_STATUS.MAXIMUN:
                            this.pMax = this.pBar.Maximum = lParam.ToInt64();
                            // Byte counts are shown in whole KB, e.g. 1572864 bytes gives 1536 KB;
                            // pValue stays 0 until a VALUE message arrives.
                            this.pText.Text = ((int)(this.pValue / 1024)).ToString() + "/" + ((int)(this.pMax / 1024)).ToString() + " KB";
                            break;
                        case (long)PROGRESS_STATUS.VALUE:
                            this.pValue = this.pBar.Value = lParam.ToInt64();
                            this.pText.Text = ((int)(this.pValue / 1024)).ToString() + "/" + ((int)(this.pMax / 1024)).ToString() + " KB";
                            break;
                        case (long)PROGRESS_STATUS.DONE:
                            // DONE fills the bar whatever the last VALUE was, then closes the
                            // window.
                            this.pValue = this.pBar.Value = this.pBar.Maximum;
                            this.pText.Text = ((int)(this.pValue / 1024)).ToString() + "/" + ((int)(this.pMax / 1024)).ToString() + " KB";
                            this.Close();
                            break;
                        case (long)PROGRESS_STATUS.FAIL:
                            MessageBox.Show(Application.Current.TryFindResource("MUI_Fail").ToString(), this.textblock_MainTitle.Text, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            this.Close();
                            break;
                    }
                }
            }
            // handled is left false, so every message, this one included, still reaches default
            // processing.
            return System.IntPtr.Zero;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void window_StateChanged(object sender, System.EventArgs e)
        {
            // Forces the window back to Normal whenever its state changes, so it cannot stay
            // minimized or maximized.
            this.WindowState = WindowState.Normal;
        }

        private void button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
