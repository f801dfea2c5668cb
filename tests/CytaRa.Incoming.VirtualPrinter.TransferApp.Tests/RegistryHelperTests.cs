/*
 * Round-trips values through the registry helper, which keeps them under the current user's
 * TransferApp key, and inspects what is actually stored there. The user name, password and company
 * id must not appear as plain text, the remember flag and company id have defaults when nothing is
 * stored, and the user id is read from a token's subject. Dispose deletes the whole key after each
 * test so a stored value never hides another test's default.
 */
using System;
using System.Text;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using Microsoft.Win32;
using Xunit;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    /// <summary>
    /// The sign-in that LoginPage remembers, and the user's choices, in the current user's registry.
    /// </summary>
    public class RegistryHelperTests : IDisposable
    {
        private const string TransferAppKey = @"Software\CytaRa Torralio\TransferApp";

        public void Dispose()
        {
            // The false flag keeps cleanup from failing when a test wrote nothing.
            Registry.CurrentUser.DeleteSubKeyTree(TransferAppKey, false);
        }

        private static string StoredValue(string name)
        {
            // Gives null when the value is missing or not stored as a string.
            return Registry.GetValue(@"HKEY_CURRENT_USER\" + TransferAppKey, name, null) as string;
        }

        [Fact]
        public void UserNameAndPassword_RoundTripWithoutPlainText()
        {
            RegistryHelper.SetUserName("anna@example.com");
            RegistryHelper.SetPassword("s3cret!");

            Assert.Equal("anna@example.com", RegistryHelper.GetUserName());
            Assert.Equal("s3cret!", RegistryHelper.GetPassword());
            // Uc1 and Uc2 hold the user name and the password; the stored text must not contain
            // either in plain form.
            Assert.DoesNotContain("anna", StoredValue("Uc1"));
            Assert.DoesNotContain("s3cret", StoredValue("Uc2"));
        }

        [Fact]
        public void RememberUserCredentials_DefaultsToTrueAndStoresFalse()
        {
            Assert.True(RegistryHelper.GetRememberUserCredentials());

            RegistryHelper.SetRememberUserCredentials(false);

            Assert.False(RegistryHelper.GetRememberUserCredentials());
        }

        [Fact]
        public void CompanyIdAndCultureCode_RoundTrip()
        {
            Assert.Null(RegistryHelper.GetCompanyId());

            RegistryHelper.SetCompanyId(4711);
            RegistryHelper.SetCultureCode("sv-SE");

            Assert.Equal(4711, RegistryHelper.GetCompanyId());
            // The stored company id must differ from its plain decimal text.
            Assert.NotEqual("4711", StoredValue("CompanyId"));
            Assert.Equal("sv-SE", RegistryHelper.GetCultureCode());
        }

        [Fact]
        public void GetUserId_ReadsTheTokensNumericSubject()
        {
            // Base64url without padding, the encoding a JWT uses for its parts.
            string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // An unsigned token with an empty signature part; the subject is the string "1234",
            // which GetUserId must turn into the number 1234.
            var token = Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Encode("{\"sub\":\"1234\",\"name\":\"anna\"}") + ".";

            Assert.Equal(1234, RegistryHelper.GetUserId(token));
        }
    }
}
