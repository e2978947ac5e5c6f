using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// What the view models ask of the running application (<c>Application.Current</c>).
    /// </summary>
    public interface IApp
    {
        /// <summary>
        /// The language the program shows.
        /// </summary>
        LanguageType CurrentLanguageType { get; }
    }
}
