using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    [DataContract]
    public class RamInfo
    {
        /// <summary>
        /// Maximum length of 3 chars for bank number e.g 040
        /// </summary>
        [DataMember]
        public string BankNumber
        { get; set; }

        /// <summary>
        /// Maximum chars for manufacturer name is 30
        /// </summary>
        [DataMember]
        public string Manufacturer
        { get; set; }

        /// <summary>
        /// From O to 9,999,999,999 in MB
        /// </summary>
        [DataMember]
        public double Capacity
        { get; set; }

        /// <summary>
        /// From O to 99,999,888 in Mhz
        /// </summary>
        [DataMember]
        public int Speed
        { get; set; }
    }
}
