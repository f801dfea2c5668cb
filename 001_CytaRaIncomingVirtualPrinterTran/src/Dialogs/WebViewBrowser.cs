using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Wpf;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Dialogs
{
    /// <summary>
    /// Shows the sign-in pages in a small WebView2 window. The sign-in succeeds when the provider
    /// sends the browser to the redirect address; closing the window cancels it.
    /// </summary>
    public class WebViewBrowser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var result = new BrowserResult { ResultType = BrowserResultType.UserCancel };
            var webView = new WebView2
            {
                CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = ApplicationConstants.WebViewDirectory }
            };
            var window = new Window
            {
                Title = "Sign in",
                Width = 500,
                Height = 650,
                Content = webView,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var closed = new TaskCompletionSource<bool>();
            window.Closed += (s, e) => closed.TrySetResult(true);

            webView.NavigationStarting += (s, e) =>
            {
                if (!e.Uri.StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase)) return;
                // The redirect is not loaded: its address carries the answer.
                e.Cancel = true;
                result = new BrowserResult { ResultType = BrowserResultType.Success, Response = e.Uri };
                window.Close();
            };

            window.Show();
            webView.Source = new Uri(options.StartUrl);
            await closed.Task;
            return result;
        }
    }
}
