/*
 * An internal class whose only member is an empty constructor; it adds no state or behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    class TextBoxEx 
    {
        public TextBoxEx() 
        { 
        
        }  
    }
}
