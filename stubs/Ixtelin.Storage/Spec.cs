// Stand-in for the maker's Ixtelin.Emily.Spec storage enums (the members the program names).
namespace Ixtelin.Emily.Spec
{
    public enum Storage_UserPreference
    {
        /// <summary>The setting belongs to the signed-in user.</summary>
        None
    }

    public enum Storage_LoadPreference
    {
        /// <summary>Read the local copy; when there is none, the encrypted fall-back copy.</summary>
        TryLocalFirst
    }

    public enum Storage_SavePreference
    {
        /// <summary>Write the local copy; when that fails, write the encrypted fall-back copy.</summary>
        TryLocalFirst_AnyFailed_ToEnc
    }

    public enum Storage_Project
    {
        GB4
    }
}
