namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.WPF.Library.MVVM;

    /// <summary>The guide's setup instructions page (its view holds the content).</summary>
    public class VMSetupInstructions : BaseViewModel
    {
    }
}
