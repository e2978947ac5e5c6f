// Stand-in for Ixtelin.WPF.Library's ISettings: named application settings that the host program keeps and saves.
namespace Ixtelin.WPF.Library.MVVM
{
    public interface ISettings
    {
        object this[string propertyName] { get; set; }

        void Save();
    }
}
