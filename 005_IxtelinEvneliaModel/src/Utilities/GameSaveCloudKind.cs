/*
 * Cloud providers for saves; NotInit (0) means none is chosen and is the default.
 */
using Ixtelin.Evnelia.Model.Core;


namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum GameSaveCloudKind
    {
        NotInit = 0,
        Dropbox,
        GoogleDrive,
        OneDrive
    }
}
