/*
 * Talks to two back ends: the Transfer API through App.ApiClient, for password sign-in and the
 * version check, and the web portal through bearer-authorised GETs. The portal is reached by first
 * exchanging a sign-in access token for a portal token, either with HttpClient or through a hidden
 * WebView2. That portal token then reads the user's details and organisations. The only shared
 * state is the static JSON options; the portal address is read from configuration again on each
 * use.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Client;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Arguments;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using Microsoft.Web.WebView2.Core;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services
{
    /// <summary>
    /// Signs in to the Transfer API, and reads the user's details and organisations from the web
    /// portal at MainwebUri with the portal token as bearer.
    /// </summary>
    public class LoginService
    {
        /// <summary>
        /// These paths have no leading slash, so they are appended to MainwebUri when its path ends
        /// in a slash: a base of .../portal/ gives .../portal/api/auth/temptoken. A base without
        /// the trailing slash loses its last segment.
        /// </summary>
        private const string TokenPath = "api/auth/temptoken";
        private const string UserInformationPath = "api/user/generalinformation";
        private const string OrganizationsPath = "api/organizations/switchable";

        /// <summary>
        /// Case-insensitive matching lets camelCase JSON such as "token" fill the Token property.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Parsed on every use. A missing setting makes the Uri constructor throw
        /// ArgumentNullException, and a relative value throws UriFormatException.
        /// </summary>
        private static Uri MainwebUri => new Uri(ConfigurationManager.AppSettings["MainwebUri"]);

        /// <summary>
        /// Empty credentials are refused before the service is asked; every failure is a
        /// LoginException with a text that can be shown.
        /// </summary>
        public async Task<LoginResult> LoginAsync(string userName, string password)
        {
            // The user name is checked first, so with both fields empty the user-name text is
            // reported.
            if (string.IsNullOrEmpty(userName))
                throw new LoginException(Texts.Login_UsernameRequired, LoginError.InvalidCredentials);
            if (string.IsNullOrEmpty(password))
                throw new LoginException(Texts.Login_PasswordRequired, LoginError.InvalidCredentials);

            LoginResult result;
            try
            {
                // A version the helper cannot give is sent as null.
                result = await App.ApiClient.LoginAsync(new LoginArgument
                {
                    UserName = userName,
                    Password = password,
                    TransferAppVersion = VersionHelper.GetTransferAppVersion()?.ToString(),
                    VirtualPrinterVersion = VersionHelper.GetVirtualPrinterVersion()?.ToString()
                });
            }
            catch (TransferApiRequestException ex)
            {
                // Only these two exception types are wrapped; any other exception reaches the
                // caller unchanged.
                throw new LoginException(Texts.Login_UnableToLogin, LoginError.CommunicationError, ex);
            }
            catch (TransferApiTimeoutException ex)
            {
                throw new LoginException(Texts.Login_UnableToLogin, LoginError.CommunicationError, ex);
            }

            // A login that succeeds but has no companies is still refused; null and an empty list
            // are treated alike.
            if (result.Companies == null || result.Companies.Count == 0)
                throw new LoginException(Texts.Login_UserIsNotConnectedToACompany, LoginError.UserIsNotConnectedToACompany);

            return result;
        }

        /// <summary>
        /// Exchanges the sign-in access token for a web portal token.
        /// </summary>
        public async Task<string> GetMainwebTokenAsync(string accessToken)
        {
            // Nothing is caught here: HttpRequestException from a non-success status and JSON
            // errors reach the caller.
            var tempToken = await GetAsync<TempTokenDto>(TokenPath, accessToken);
            return tempToken.Token;
        }

        /// <summary>
        /// The same exchange made by a hidden WebView2, for networks where only the browser gets
        /// through.
        /// </summary>
        public async Task<string> TryGetMainwebTokenWithWebView2(string accessToken)
        {
            var window = new Window();
            // Uses the same user data folder as WebViewBrowser, so both run on one WebView2
            // profile.
            var environment = await CoreWebView2Environment.CreateAsync(null, ApplicationConstants.WebViewDirectory);
            // The window is never shown; EnsureHandle only creates its window handle so the
            // controller has a parent.
            var controller = await environment.CreateCoreWebView2ControllerAsync(new WindowInteropHelper(window).EnsureHandle());
            try
            {
                controller.IsVisible = false;
                var navigated = new TaskCompletionSource<bool>();
                // TrySetResult keeps the first completion only.
                controller.CoreWebView2.NavigationCompleted += (s, e) => navigated.TrySetResult(e.IsSuccess);
                // The headers argument takes "Name: value" lines, so the bearer token goes out as
                // an Authorization header on this GET.
                controller.CoreWebView2.NavigateWithWebResourceRequest(environment.CreateWebResourceRequest(
                    new Uri(MainwebUri, TokenPath).AbsoluteUri, "GET", null, "Authorization: Bearer " + accessToken));
                // A failed navigation is raised as HttpRequestException, the same type that
                // EnsureSuccessStatusCode throws in GetAsync.
                if (!await navigated.Task)
                    throw new HttpRequestException("The token request through WebView2 failed");

                // The script result is the page text as a JSON string, which holds the token JSON.
                var body = JsonSerializer.Deserialize<string>(await controller.CoreWebView2.ExecuteScriptAsync("document.body.innerText"));
                // For a page of {"token":"abc"}, the script returns that text quoted as a JSON
                // string. The first Deserialize unquotes it, and this one yields Token "abc".
                return JsonSerializer.Deserialize<TempTokenDto>(body, _jsonOptions).Token;
            }
            finally
            {
                // Runs on success and on any throw, so the hidden controller and window never
                // outlive the call.
                controller.Close();
                window.Close();
            }
        }

        /// <summary>
        /// Needs the portal token from the exchange, not the sign-in access token.
        /// </summary>
        public Task<UserDetailsDto> GetUserGeneralInformationAsync(string token)
        {
            return GetAsync<UserDetailsDto>(UserInformationPath, token);
        }

        public async Task<List<SwitchableOrganizationDto>> GetMainwebOrganizationsAsync(string token)
        {
            var organizations = await GetAsync<SwitchableOrganizationsDto>(OrganizationsPath, token);
            // Null when the response has no allOrganizations field.
            return organizations.AllOrganizations;
        }

        public Task<CheckVersionResult> CheckVersionAsync(List<int> orgIds)
        {
            // Not wrapped like LoginAsync, so Transfer API exceptions from here reach the caller
            // as they are.
            return App.ApiClient.CheckVersionAsync(new CheckVersionArgument
            {
                OrgIds = orgIds,
                TransferAppVersion = VersionHelper.GetTransferAppVersion()?.ToString(),
                VirtualPrinterVersion = VersionHelper.GetVirtualPrinterVersion()?.ToString()
            });
        }

        /// <summary>
        /// Builds a new HttpClient per call and disposes it afterwards, so each request runs with
        /// the default 100-second timeout. Any non-2xx status throws HttpRequestException before
        /// the body is read.
        /// </summary>
        private static async Task<T> GetAsync<T>(string path, string token)
        {
            using (var client = new HttpClient { BaseAddress = MainwebUri })
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using (var response = await client.GetAsync(path))
                {
                    response.EnsureSuccessStatusCode();
                    return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(), _jsonOptions);
                }
            }
        }
    }
}
