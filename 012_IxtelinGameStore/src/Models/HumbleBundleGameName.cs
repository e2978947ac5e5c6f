/*
 * Holds one game's name and numeric ID for a Humble Bundle item, and notifies bindings through
 * ObservableObject when either value really changes. Each property is paired with a public
 * constant that holds the name passed to RaisePropertyChanged.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// Represents a Humble Bundle game name structure.
    /// </summary>
    public class HumbleBundleGameName : ObservableObject
    {  
        /// <summary>
        /// Name.
        /// </summary>
        public const string NamePropertyName = "Name";

        private string _name;

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Assigning the value it already holds returns early, so bindings get no change
                // notice for an update that does nothing.
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(NamePropertyName);
            }
        }

        /// <summary>
        /// Game ID.
        /// </summary>
        public const string GameIDPropertyName = "GameID";

        private int _gameID;

        /// <summary>
        /// Game ID.
        /// </summary>
        public int GameID
        {
            get
            {
                return _gameID;
            }

            set
            {
                // Integers compare by value, so assigning the same ID twice raises only one
                // notice.
                if (_gameID == value)
                {
                    return;
                }

                _gameID = value;
                RaisePropertyChanged(GameIDPropertyName);
            }
        }		
	}
}
