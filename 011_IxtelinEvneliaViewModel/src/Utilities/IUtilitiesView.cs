/*
 * Lets code ask a utilities view to switch to a given page.
 */
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public interface IUtilitiesView
    {
        void NavigateTo(UtilitiesNavigationType page);
    }
}
