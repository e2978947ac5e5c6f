/*
 * Two detection choices: registry lookup only, or file existence.
 */
namespace Ixtelin.Evnelia.Model.ClientManager
{
    public enum DetectModes
    {
        OnlyRegistry,
        FileExist
    }
}
