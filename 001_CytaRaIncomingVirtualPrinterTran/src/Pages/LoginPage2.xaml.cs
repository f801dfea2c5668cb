/*
 * Finishes sign-in after the OIDC login. It exchanges the access token for a main web token, loads
 * the user's details and organizations, checks whether an update is required, applies the user's
 * culture and then navigates on. The flow runs once from Page_Loaded, and every call after the
 * first needs that token. It stops early with a shutdown when the user has no organization, or by
 * moving to DownloadUpdatePage when an update is required.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using IdentityModel.OidcClient;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;
using LoginResult = IdentityModel.OidcClient.LoginResult;


namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    /// Interaction logic for LoginPage2.xaml
    /// </summary>
    public partial class LoginPage2
    {
        private readonly LoginResult _loginResult;
        private readonly LoginService _loginService;

        public LoginPage2(LoginResult loginResult)
        {
            _loginResult = loginResult;
            InitializeComponent();

            _loginService = new LoginService();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await LoginAuth0Async();
        }

        private async Task LoginAuth0Async()
        {
            string mainWebToken;
            CheckVersionResult versionCheck;
            int userId;
            
            try
            {
                // Any exception from the direct exchange is logged with the user's name, and the
                // WebView2 route is tried instead; a failure there is not caught in this method.
                mainWebToken = await _loginService.GetMainwebTokenAsync(_loginResult.AccessToken);
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogException(new Exception($"Failed to Get Token with User: {_loginResult?.User?.Identity?.Name}, we will try WebView2", ex));
                mainWebToken = await _loginService.TryGetMainwebTokenWithWebView2(_loginResult?.AccessToken);
            }

            // Stored globally on App as soon as it is obtained, before the remaining calls.
            App.MainWebToken = mainWebToken;

            UserDetailsDto generalInformation = await _loginService.GetUserGeneralInformationAsync(mainWebToken);
            var organizations = await _loginService.GetMainwebOrganizationsAsync(mainWebToken);

            // An empty list ends the app after a message; organizations[0] below depends on this
            // check.
            if (organizations.Count == 0)
            {
                MessageBox.Show(Texts.Login_UserIsNotConnectedToACompany, Texts.Login_Failed, MessageBoxButton.OK,
                    MessageBoxImage.Error);
                Application.Current.Shutdown();
                return;
            }

            // All organization IDs are sent in a single version check.
            versionCheck = await _loginService.CheckVersionAsync(organizations.Select(x => x.OrganizationId).ToList());
            
            // This branch returns before the culture is written, so the user's culture setting is
            // not applied on the update path.
            if (versionCheck.UpdateRequired) {
                var downloadUpdatePage = new DownloadUpdatePage(new Uri(versionCheck.DownloadUpdateUri));
                NavigationService?.Navigate(downloadUpdatePage);
                return;
            }

            // Update culture based on user setting
            RegistryHelper.SetCultureCode(generalInformation.CultureCode);
            // Runs after SetCultureCode has written the user's code to the registry.
            CultureCodeHelpers.SetCulture();

            userId = RegistryHelper.GetUserId(mainWebToken);

            Visibility = Visibility.Visible;
            // With more than one organization the user picks one on CompanyPage. Otherwise exactly
            // one remains after the check above, and it goes straight to TransferPage.
            if (organizations.Count > 1)
            {
                NavigationService?.Navigate(new CompanyPage(organizations, _loginResult?.User?.Identity?.Name, userId));
            }
            else
            {
                var orgSingle = organizations[0];
                // Maps the organization's ID, name and number onto the contract Company type that
                // TransferPage takes.
                var newCompany = new TransferApi.Contract.Results.LoginResult.Company
                {
                    OrgId = orgSingle.OrganizationId,
                    Name = orgSingle.OrganizationName,
                    OrgNo = orgSingle.OrgNo
                };
                NavigationService?.Navigate(new TransferPage(newCompany, userId));
            }

        }
    }
}
