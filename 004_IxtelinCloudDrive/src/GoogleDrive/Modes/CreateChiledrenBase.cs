/*
 * Holds a single id string, set only through its one-argument constructor.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    public class CreateChiledrenBase
    {
        public string id { get; set; }

        public CreateChiledrenBase(string paraID)
        {
            this.id = paraID;
        }
    }
}
