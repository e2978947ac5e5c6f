/*
 * Describes an audio device with the same string fields and selection flag as Microphone. Equality
 * through == and != is by value over all string fields and leaves IsSelected out, so a selected
 * and an unselected copy of one device compare equal.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public class Speaker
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
        /// Pure selection state; excluded from the comparison below, so changing it never breaks
        /// equality with a copy.
        /// </summary>
        public bool IsSelected
        {
            get;
            set;
        }

        public static bool operator ==(Speaker m1, Speaker m2)
        {
            // The object casts keep this a reference check; the typed == would call this operator
            // again endlessly.
            if ((object)m1 == (object)m2)
            {
                return true;
            }

            // Both-null was already caught above, so a single null side means unequal.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            // Ordinal string comparison over eleven fields; null equals null, so devices with the
            // same missing fields still match.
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

        public static bool operator !=(Speaker m1, Speaker m2)
        {
            return !(m1 == m2);
        }

    }
}
