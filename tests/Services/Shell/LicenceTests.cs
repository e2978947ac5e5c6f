/*
 * Signs a new user in and checks that ActivationService leaves Pro off: verification doesn't turn
 * it on, and activation with a key the server refuses fails with WrongKey. The server's
 * LicenseArea records requests, and one containing "register" shows the activation request reached
 * it.
 */
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Services.ActivationInfoService;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Stubs.Servers;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    [Collection("Shell")]
    public class LicenceTests : IClassFixture<ShellFixture>
    {
        private readonly ShellFixture fixture;

        public LicenceTests(ShellFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task VerifyAndActivationAreRefusedAndProStaysOff()
        {
            var accounts = new AccountService();
            string account = ShellFixture.NewAccount();
            await accounts.CreateNewAccountAsync(account, "password-1");
            await accounts.LoginAsync(account, "password-1", false);
            // Sign-up and log-in come first because the activation service is built for that
            // account.
            var activation = new ActivationService(account);

            await activation.Verify();
            Assert.False(activation.GetActivationInfo().IsPro);

            Assert.False(await activation.Active("ABCDE-FGHIJ-KLMNO-PQRST"));
            Assert.False(activation.GetActivationInfo().IsPro);
            Assert.Equal(ActivationErrors.WrongKey, activation.GetActivationInfo().Error);
            Assert.Contains(fixture.Server.Area<LicenseArea>().Requests, r => r.Contains("register"));
        }
    }
}
