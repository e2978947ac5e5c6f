/*
 * Carries a minidump file path, set once by the constructor; the private setter keeps it read-only
 * outside.
 */
namespace Ixtelin.Evnelia.Model.Games
{
    public class NativeDllCrashMessage
    {

        public string MinidumpFilePath { get; private set; }

        public NativeDllCrashMessage(string minidumpFilePath)
        {
            MinidumpFilePath = minidumpFilePath;
        }
    }
}
