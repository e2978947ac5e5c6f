/*
 * Checks that VMCreateAccount's sign-up command validates fields locally and stops at the first
 * invalid one. Its account service does nothing but count calls.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.ViewModel.SSO;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ViewModel
{
    public class CreateAccountTests
    {
        private class CountingAccountService : IAccountService
        {
            /// <summary>
            /// Bumped at the start of every member, before any task is returned, so even an async
            /// call that nobody awaits shows up.
            /// </summary>
            public int Calls;

            public Task<SSOStatus> CreateNewAccountAsync(string account, string password) { Calls++; return Task.FromResult(SSOStatus.Succeed); }
            public Task<SSOStatus> LoginAsync(string account, string password, bool rememberMe) { Calls++; return Task.FromResult(SSOStatus.Succeed); }
            public Task<SSOStatus> TryAutoLoginAsync() { Calls++; return Task.FromResult(SSOStatus.Succeed); }
            public Task<SSOStatus> ChangePasswordAsync(string oldPassword, string newPassword) { Calls++; return Task.FromResult(SSOStatus.Succeed); }
            public Task<bool> UploadAvatarAsync(string imagePath) { Calls++; return Task.FromResult(true); }
            public Task<bool> EditUserInfoAsync(XDocument userInfo) { Calls++; return Task.FromResult(true); }
            public Task<UserProfile> GetUserInfoAsync() { Calls++; return Task.FromResult<UserProfile>(null); }
            public UserProfile GetUserInfo() { Calls++; return null; }
            public void GoOffline() { Calls++; }
            public void Logout() { Calls++; }
        }

        /// <summary>
        /// Each row breaks exactly one rule: an account with no '@', a five-letter password, or a
        /// confirmation that differs from the password. The other fields stay valid and the terms
        /// are accepted, so ValidateMessage must name that one rule.
        /// </summary>
        [Theory]
        [InlineData("player.example", "password-1", "password-1", SSOStatus.InvalidEmail)]
        [InlineData("player@mail.example", "short", "short", SSOStatus.PasswordLengthError)]
        [InlineData("player@mail.example", "password-1", "password-2", SSOStatus.PasswordNotMath)]
        public void SignUpStopsAtTheFirstInvalidFieldWithoutCallingTheServer(string account, string password, string confirm, SSOStatus expected)
        {
            var service = new CountingAccountService();
            var vm = new VMCreateAccount(service)
            {
                Account = account,
                Password = password,
                ConfirmPassword = confirm,
                AcceptTerms = true
            };

            vm.CreateAndLoginCommand.Execute(null);

            Assert.Equal(expected, vm.ValidateMessage);
            // Zero calls means validation rejected the input before any account service member
            // ran.
            Assert.Equal(0, service.Calls);
        }
    }
}
