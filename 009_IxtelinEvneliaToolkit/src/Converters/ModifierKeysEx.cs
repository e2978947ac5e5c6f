namespace Ixtelin.Evnelia.Toolkit.Converters
{
    /// <summary>
    /// Hotkey modifier flags as the Windows hotkey API numbers them (HotKeyConverter's "mod+key" form).
    /// </summary>
    public enum ModifierKeysEx
    {
        MOD_ALT = 1,
        MOD_CONTROL = 2,
        MOD_SHIFT = 4
    }
}
