/*
 * Holds license activation and expiry state; XmlSerializer writes each settable property as an XML
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Services.ActivationInfoService
{
    public class ActivationInfo
    {
        [XmlElement]
        public DateTime CheckTime { get; set; }

        [XmlElement]
        public DateTime LastVerifyTime { get; set; }

        [XmlElement]
        public int SumValidityDays { get; set; }

        [XmlElement]
        public DateTime ServerActivationTime { get; set; }

        [XmlElement]
        public DateTime ServerExpireTime { get; set; }

        [XmlElement]
        public bool IsLifeTime { get; set; }

        [XmlElement]
        public bool IsLicenseSuspended { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; unset DateTime properties
        /// stay DateTime.MinValue and the day count stays zero.
        /// </summary>
        public ActivationInfo()
        {
            IsLicenseSuspended = false;
        }

    }
}
