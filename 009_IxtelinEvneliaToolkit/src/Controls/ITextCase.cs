/*
 * Contract for an object holding a TextCases setting plus a callback given its old and new values;
 * TextCases lists four casings.
 */
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public interface ITextCase
    {
        TextCases TextCase { get; set; }

        void OnTextCaseChanged(TextCases oldValue, TextCases newValue);
    }
    public enum TextCases
    {
        Orginal,
        Upper,
        Lower,
        Title
    }
}
