/*
 * Declares an internal placeholder class that has only an empty constructor.
 */
namespace Ixtelin.Evnelia.ViewModel
{
    class ViewModelTemplate
    {
        public ViewModelTemplate()
        {
        }
    }
}
