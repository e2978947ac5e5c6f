/*
 * Drives AccountService against the sign-in server that ShellFixture sets up: sign-up, log-in,
 * log-out, password change and profile edits, with results read as SSOStatus codes. Log-in state
 * changes are watched through Messenger's UserLoginStateChangeMessage token, registered on a
 * private receiver object and unregistered in finally. xUnit builds a new instance per test and
 * the constructor logs out, so every test starts signed out with a fresh account from NewAccount.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    [Collection("Shell")]
    public class AccountServiceTests : IClassFixture<ShellFixture>
    {
        private readonly AccountService service = new AccountService();

        /// <summary>
        /// The fixture is requested so that ShellFixture points storage and settings at its server
        /// before any test runs.
        /// </summary>
        public AccountServiceTests(ShellFixture fixture)
        {
            MainStorage.Instance.Logout();
        }

        [Fact]
        public async Task SignUpThenLogInSignsTheUserInAndTellsTheShell()
        {
            string account = ShellFixture.NewAccount();
            bool? loginState = null;
            // A private object as receiver lets finally unregister exactly this handler.
            var receiver = new object();
            Messenger.Default.Register<UserLoginStateChangeMessage>(receiver, AccountService.UserLoginStateChangeMessageToken, m => loginState = m.IsLogin);
            try
            {
                Assert.Equal(SSOStatus.Succeed, await service.CreateNewAccountAsync(account, "password-1"));
                // Creating an account does not sign the user in.
                Assert.False(AccountService.IsOnline);

                Assert.Equal(SSOStatus.Succeed, await service.LoginAsync(account, "password-1", false));

                Assert.True(AccountService.IsOnline);
                Assert.Equal(account, MainStorage.Instance.CurrentUser.EMailAddress);
                // The log-in was announced with IsLogin true, and the log-out below flips it to
                // false.
                Assert.True(loginState);
                service.Logout();
                Assert.False(loginState);
                Assert.False(AccountService.IsOnline);
            }
            finally
            {
                // Without this, the lambda would keep receiving login messages from later tests.
                Messenger.Default.Unregister(receiver);
            }
        }

        [Fact]
        public async Task SignUpAndLogInRefuseWhatTheSignInServerRefuses()
        {
            string account = ShellFixture.NewAccount();
            // The server's refusals come back as codes, not exceptions. A five-character password
            // is too short, and a second sign-up with the same email is refused whatever its
            // password.
            Assert.Equal(SSOStatus.PasswordLengthError, await service.CreateNewAccountAsync(account, "short"));
            Assert.Equal(SSOStatus.Succeed, await service.CreateNewAccountAsync(account, "password-1"));
            Assert.Equal(SSOStatus.EmailRegistered, await service.CreateNewAccountAsync(account, "password-2"));

            // A failed log-in leaves no current user, and with nothing remembered, automatic
            // log-in cannot succeed either.
            Assert.Equal(SSOStatus.InvalidEmailAndOrPassword, await service.LoginAsync(account, "password-2", false));
            Assert.Null(MainStorage.Instance.CurrentUser);
            Assert.NotEqual(SSOStatus.Succeed, await service.TryAutoLoginAsync());
        }

        [Fact]
        public async Task ChangePasswordTakesTheNewPasswordOnlyWithTheRightOldOne()
        {
            string account = ShellFixture.NewAccount();
            await service.CreateNewAccountAsync(account, "password-1");
            await service.LoginAsync(account, "password-1", true);

            // A wrong old password is refused and changes nothing, so password-1 still works in
            // the next call.
            Assert.Equal(SSOStatus.InvalidPassword, await service.ChangePasswordAsync("not-the-password", "password-2"));
            Assert.Equal(SSOStatus.Succeed, await service.ChangePasswordAsync("password-1", "password-2"));
            service.Logout();

            // After the change, only the new password opens the account.
            Assert.Equal(SSOStatus.InvalidEmailAndOrPassword, await service.LoginAsync(account, "password-1", false));
            Assert.Equal(SSOStatus.Succeed, await service.LoginAsync(account, "password-2", false));
        }

        [Fact]
        public async Task ChangingThePasswordAndLoggingInWithItTellsTheShellOfOneLogIn()
        {
            string account = ShellFixture.NewAccount();
            await service.CreateNewAccountAsync(account, "password-1");
            int logIns = 0;
            var receiver = new object();
            // Only messages with IsLogin true add to the count.
            Messenger.Default.Register<UserLoginStateChangeMessage>(receiver, AccountService.UserLoginStateChangeMessageToken, m => logIns += m.IsLogin ? 1 : 0);
            try
            {
                await service.LoginAsync(account, "password-1", true);
                // What VMChangePassword does for a user who signs in automatically.
                Assert.Equal(SSOStatus.Succeed, await service.ChangePasswordAsync("password-1", "password-2"));
                Assert.Equal(SSOStatus.Succeed, await service.LoginAsync(account, "password-2", true));

                // One announcement in all: the first LoginAsync makes it, so neither the change
                // nor the log-in with the new password may announce another.
                Assert.Equal(1, logIns);
            }
            finally
            {
                Messenger.Default.Unregister(receiver);
            }
        }

        [Fact]
        public async Task EditedUserInfoIsReadBackIntoTheProfile()
        {
            string account = ShellFixture.NewAccount();
            await service.CreateNewAccountAsync(account, "password-1");
            await service.LoginAsync(account, "password-1", false);

            // Two edits touch different fields, and all four must be in the profile read back, so
            // the second edit must not clear the first one's fields.
            Assert.True(await service.EditUserInfoAsync(new XDocument(new XElement("User", new XElement("City", "Oslo"), new XElement("Gender", "Female")))));
            Assert.True(await service.EditUserInfoAsync(new XDocument(new XElement("User", new XElement("Nickname", "neo"), new XElement("Language", "de")))));
            UserProfile profile = await service.GetUserInfoAsync();

            Assert.Equal(account, profile.LoginID);
            Assert.Equal("Oslo", profile.City);
            Assert.Equal(UserGender.Female, profile.Gender);
            Assert.Equal("neo", profile.Nickname);
            // The text "de" is read back as LanguageType.de.
            Assert.Equal(LanguageType.de, profile.Language);
        }
    }
}
