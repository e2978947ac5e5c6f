/*
 * Stores extra per-game data keyed by GUID: a group, an external device, when the game was last
 * played and a playtime count. A derived list type lets XmlSerializer read and write the entries
 * under a GameExtInfos root element with no namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.Core
{
    [XmlRootAttribute("GameExtInfos", Namespace = "", IsNullable = false)]
    public class GameExtInfos : List<GameExtInfo>
    { }


    public class GameExtInfo : IEquatable<GameExtInfo>
    {
        public string GUID { get; set; }

        public GameGroupType Group { get; set; }

        public ExternalDeviceType ExternalDevice { get; set; }

        #region Play Time
        public DateTime RecentlyPlayedTime { get; set; }

        public long Playtime { get; set; }

        #endregion


        public GameExtInfo()
        {
            GUID = string.Empty;
            Group = GameGroupType.Normal;
            ExternalDevice = ExternalDeviceType.None;
            // new DateTime() equals DateTime.MinValue, so an unplayed game has the minimum date.
            // Playtime is left at its default of 0.
            RecentlyPlayedTime = new DateTime();
        }


        /// <summary>
        /// Two entries are equal when their GUID strings match. The group, device and play time are
        /// not compared.
        /// </summary>
        public bool Equals(GameExtInfo other)
        {
            return GUID == other.GUID;
        }



    }
}
