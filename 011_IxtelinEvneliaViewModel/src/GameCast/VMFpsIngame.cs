namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    /// <summary>
    /// The FPS module of the in-game page (VMInGame.VmFps, IngameModuleKind.Fps): a game cast page with the Pro state.
    /// </summary>
    public class VMFpsIngame : ValidationBaseViewModel
    {
    }
}
