/*
 * A WPF window hosts a WebView2 control that shows one home page. The constructor sets the title
 * and the executable's icon, then leaves browser setup to the Loaded event. That handler creates a
 * per-app data folder, initializes WebView2, and closes the window with a message on failure.
 * After that, popups open in the same view, navigation results switch the loading and error
 * overlays, and the retry button reloads the home page.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;

namespace BrowserShell.Core
{
    public partial class BrowserWindow : Window
    {
        private readonly string _appName;
        private readonly string _homeUrl;

        public BrowserWindow(string appName, string homeUrl)
        {
            InitializeComponent();
            _appName = appName;
            _homeUrl = homeUrl;
            Title = appName;
            // The running executable's icon is used for both the window and the loading logo; if
            // extraction fails, both keep their XAML defaults.
            var icon = LoadExecutableIcon();
            if (icon != null)
            {
                Icon = icon;
                LoadingLogo.Source = icon;
            }
            Loaded += BrowserWindow_Loaded;
        }

        private BitmapSource? LoadExecutableIcon()
        {
            try
            {
                var exePath = Environment.ProcessPath;
                if (string.IsNullOrEmpty(exePath)) return null;
                // The handle is converted while the Icon is still alive, because the using
                // declaration disposes it only after the return expression runs.
                using var icon = System.Drawing.Icon.ExtractAssociatedIcon(exePath);
                if (icon == null) return null;
                return Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                // Any failure, such as an unreadable executable, yields null instead of an
                // exception.
                return null;
            }
        }

        private async void BrowserWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Data goes under LocalApplicationData, then the app name, then WebView2, so each
                // app name gets its own profile.
                var userDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    _appName, "WebView2");
                Directory.CreateDirectory(userDataFolder);

                var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
                await WebView.EnsureCoreWebView2Async(environment);
            }
            catch (WebView2RuntimeNotFoundException)
            {
                MessageBox.Show(
                    "Este programa precisa do Microsoft Edge WebView2 Runtime, " +
                    "que nao foi encontrado neste computador. Reinstale o " + _appName +
                    " ou instale o WebView2 Runtime manualmente em " +
                    "https://developer.microsoft.com/microsoft-edge/webview2/",
                    _appName, MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning after Close keeps the code below from touching CoreWebView2, which is
                // null when initialization failed.
                Close();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Nao foi possivel iniciar o componente de navegacao: " + ex.Message,
                    _appName, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }

            var core = WebView.CoreWebView2;

            // target="_blank"/window.open -> abrir na mesma janela
            core.NewWindowRequested += (_, args) =>
            {
                args.Handled = true;
                // Marking the request handled stops the popup window from opening.
                core.Navigate(args.Uri);
            };

            // The handler is attached before Source is set, so the first navigation's result is
            // observed.
            core.NavigationCompleted += Core_NavigationCompleted;
            WebView.Source = new Uri(_homeUrl);
        }

        private void Core_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                LoadingOverlay.Visibility = Visibility.Collapsed;
                ErrorOverlay.Visibility = Visibility.Collapsed;
            }
            else if (LoadingOverlay.Visibility == Visibility.Visible)
            {
                // A failure is shown only while the loading overlay is up; a failed link after the
                // page has loaded leaves the page as it is.
                ErrorText.Text =
                    "Nao foi possivel carregar " + _homeUrl +
                    ". Verifique sua conexao com a internet.";
                LoadingOverlay.Visibility = Visibility.Collapsed;
                ErrorOverlay.Visibility = Visibility.Visible;
            }
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorOverlay.Visibility = Visibility.Collapsed;
            LoadingOverlay.Visibility = Visibility.Visible;
            // The null-conditional skips navigation if initialization never finished.
            WebView.CoreWebView2?.Navigate(_homeUrl);
        }
    }
}
