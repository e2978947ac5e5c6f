/*
 * Describes an audio capture device as a set of string fields plus a selection flag. The == and !=
 * operators compare devices by value across every string field and ignore IsSelected, so two
 * instances describing the same device match even when only one is selected.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public class Microphone
    {

        public string Name
        {
            get;
            set;
        }

        public string Adapter
        {
            get;
            set;
        }

        public string Adapterdev
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public string DataFlow
        {
            get;
            set;
        }

        public string State
        {
            get;
            set;
        }

        public string DSoundGuid
        {
            get;
            set;
        }

        public string WaveId
        {
            get;
            set;
        }

        public string DefaultConsole
        {
            get;
            set;
        }

        public string DefaultMultimedia
        {
            get;
            set;
        }

        public string DefaultCommunication
        {
            get;
            set;
        }

        /// <summary>
        /// Selection state only; it is left out of the equality check, so toggling it never makes a
        /// device unequal to its copy.
        /// </summary>
        public bool IsSelected
        {
            get;
            set;
        }

        public static bool operator ==(Microphone m1, Microphone m2)
        {
            // Casting to object forces a reference comparison; using the typed == here would
            // recurse into this operator.
            if ((object)m1 == (object)m2)
            {
                return true;
            }

            // Reached only when the references differ, so exactly one side being null means
            // unequal.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            // String == compares content ordinally, so any difference in case or whitespace in one
            // of the eleven fields makes the devices unequal, while null matches null.
            if (m1.Adapter == m2.Adapter
                && m1.Adapterdev == m2.Adapterdev
                && m1.DataFlow == m2.DataFlow
                && m1.DefaultCommunication == m2.DefaultCommunication
                && m1.DefaultConsole == m2.DefaultConsole
                && m1.DefaultMultimedia == m2.DefaultMultimedia
                && m1.DSoundGuid == m2.DSoundGuid
                && m1.Id == m2.Id
                && m1.Name == m2.Name
                && m1.State == m2.State
                && m1.WaveId == m2.WaveId)
            {
                return true;
            }

            return false;

        }

        public static bool operator !=(Microphone m1, Microphone m2)
        {
            return !(m1 == m2);
        }

    }
}
