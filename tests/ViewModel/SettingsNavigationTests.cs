/*
 * Verifies that asking the settings navigation for the page already shown returns that same view
 * model, keeps it active, and does not clean it up.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.WPF.Library.MVVM;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ViewModel
{
    public class SettingsNavigationTests
    {
        private class CountingPage : BaseViewModel
        {
            /// <summary>
            /// Counts Cleanup calls so the test can assert that none happened.
            /// </summary>
            public int Cleanups;

            public override void Cleanup() { Cleanups++; }
        }

        [Fact]
        public void ChoosingTheShownPageAgainKeepsItShownAndUncleaned()
        {
            var page = new CountingPage();
            // Setting ActiveVM and CurrentPageID together makes Profile the shown page before the
            // repeat request.
            var navigation = new VMSettingsNavigation { ActiveVM = page, CurrentPageID = SettingNavigationType.Profile };

            Assert.Same(page, navigation.GetNewPage(SettingNavigationType.Profile));
            Assert.Same(page, navigation.ActiveVM);
            Assert.Equal(0, page.Cleanups);
        }
    }
}
