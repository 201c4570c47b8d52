// Stand-in for the panel, not a panel: part of the panel web service stand-in (see Program.cs).
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonUtilities.AcsWebservices;

namespace PanelWebService
{
    /// <summary>
    /// The panel's data as the data file holds it.
    /// </summary>
    [XmlRoot("panel")]
    public class PanelData
    {
        public PanelAccount account;

        public string firmwareVersion;

        /// <summary>
        /// The number of digits of a PIN.
        /// </summary>
        public int maxPinCount;

        public SystemInfo systemInfo;

        [XmlArrayItem("item")]
        public NetworkParameters[] networkParameters;

        [XmlArrayItem("group")]
        public List<AccessGroup> accessGroups;

        [XmlArrayItem("field")]
        public UserDefinedField[] userDefinedFields;

        [XmlArrayItem("user")]
        public List<PanelUser> persons;

        [XmlArrayItem("board")]
        public IOBoard[] ioBoards;
    }

    /// <summary>
    /// The account every call must give, and the person Login answers with.
    /// </summary>
    public class PanelAccount
    {
        public string userName;

        public string password;

        public Person person;
    }

    /// <summary>
    /// A person with the cards it holds.
    /// </summary>
    public class PanelUser
    {
        public Person person;

        [XmlArrayItem("card")]
        public List<Card> cards;
    }
}
