using System;
using System.Collections.Generic;
using System.Linq;
using CommonUtilities.AcsWebservices;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// The panel's configuration turned into what the server will hold: access levels and
    /// cardholders with their badges.
    /// </summary>
    public class OGPanelConfig : BackgroundProcessable
    {
        /// <summary>
        /// The enabled user-defined fields in display order: the n-th fills kUserDefined(n).
        /// </summary>
        private List<UserDefinedField> _userDefinedFields = new List<UserDefinedField>();

        /// <summary>
        /// Access levels by the panel's access group id.
        /// </summary>
        public Dictionary<int, OGAccessLevel> OG_AccLevels = new Dictionary<int, OGAccessLevel>();

        /// <summary>
        /// Cardholders by the panel's person id.
        /// </summary>
        public Dictionary<int, OGCardholder> OG_Cardholders = new Dictionary<int, OGCardholder>();

        /// <summary>
        /// The server's branch, as SetOGBranch was given it.
        /// </summary>
        public string OGBranch { get; private set; }

        /// <summary>
        /// Builds the access levels and the cardholders from a downloaded configuration; false
        /// when it holds no persons. Throws BreakEx when cancelled.
        /// </summary>
        public bool BuildOGTree(WSPanelConfig wsConfig)
        {
            if (wsConfig.UserDict == null || wsConfig.CardDict == null)
            {
                return false;
            }

            int slots = OGTextFieldId.kUserDefined10 - OGTextFieldId.kUserDefined1 + 1;
            _userDefinedFields = wsConfig.UDFieldDict.Values.Where(x => x.enabled != 0).OrderBy(x => x.displayOrder).Take(slots).ToList();

            OG_AccLevels = new Dictionary<int, OGAccessLevel>();
            foreach (AccessGroup group in wsConfig.AccGrpDict.Values)
            {
                OG_AccLevels.Add(group.id, new OGAccessLevel { ID = group.id, name = group.name });
            }

            OG_Cardholders = new Dictionary<int, OGCardholder>();
            int done = 0;
            foreach (User user in wsConfig.UserDict.Values)
            {
                CheckCancel();
                Person person = user.person;
                OGCardholder cardholder = new OGCardholder { ID = person.id, picture = person.photo };
                cardholder.SetTextField(OGTextFieldId.kFirstName, person.firstname);
                cardholder.SetTextField(OGTextFieldId.kMiddleName, person.middlename);
                cardholder.SetTextField(OGTextFieldId.kLastName, person.lastname);
                if (person.customFields != null)
                {
                    foreach (CustomField custom in person.customFields)
                    {
                        // Values of fields that are disabled or past the last slot are left out.
                        int slot = _userDefinedFields.FindIndex(x => x.id == custom.userDefinedFieldId);
                        if (slot >= 0)
                        {
                            cardholder.SetTextField(OGTextFieldId.kUserDefined1 + slot, custom.data);
                        }
                    }
                }

                OG_Cardholders.Add(person.id, cardholder);
                int percent = ++done * 100 / wsConfig.UserDict.Count;
                ReportProgress(percent, percent + "%");
            }

            foreach (Card card in wsConfig.CardDict.Values)
            {
                CheckCancel();
                // A card of a person that was not read has no cardholder to go to.
                OGCardholder cardholder;
                if (!OG_Cardholders.TryGetValue(card.credential.personId, out cardholder))
                {
                    continue;
                }

                Credential credential = card.credential;
                int[] groups =
                {
                    credential.accessGroup1, credential.accessGroup2, credential.accessGroup3, credential.accessGroup4,
                    credential.accessGroup5, credential.accessGroup6, credential.accessGroup7, credential.accessGroup8
                };
                OGBadge badge = new OGBadge
                {
                    cardNumber = card.cardNumber,
                    pin = card.pin,
                    issueCode = card.cardIssueLevel,
                    extendedTimes = card.extendAccess != 0,
                    apbExempt = credential.apbExempt != 0,
                    activeFrom = credential.activeFrom,
                    activeTo = credential.activeTo,
                };

                // Empty slots (0) and groups the panel does not list are left out.
                foreach (int group in groups)
                {
                    OGAccessLevel accessLevel;
                    if (OG_AccLevels.TryGetValue(group, out accessLevel))
                    {
                        badge.accessLevels.Add(accessLevel);
                    }
                }

                cardholder.badges.Add(badge);
            }

            return true;
        }

        /// <summary>
        /// Keeps the server's branch; true when it reads as a version.
        /// </summary>
        public bool SetOGBranch(string branch)
        {
            OGBranch = branch;
            Version version;
            return Version.TryParse(branch, out version);
        }

        /// <summary>
        /// The name of the user-defined field in that slot; null for other fields and empty slots.
        /// </summary>
        public string GetFieldName(OGTextFieldId id)
        {
            UserDefinedField field = GetField(id);
            return field != null ? field.name : null;
        }

        public bool IsFieldNumeric(OGTextFieldId id)
        {
            UserDefinedField field = GetField(id);
            return field != null && field.numeric != 0;
        }

        public bool IsFieldUnique(OGTextFieldId id)
        {
            UserDefinedField field = GetField(id);
            return field != null && field.unique != 0;
        }

        public int GetFieldLen(OGTextFieldId id)
        {
            UserDefinedField field = GetField(id);
            return field != null ? field.length : 0;
        }

        private UserDefinedField GetField(OGTextFieldId id)
        {
            int slot = id - OGTextFieldId.kUserDefined1;
            return slot >= 0 && slot < _userDefinedFields.Count ? _userDefinedFields[slot] : null;
        }
    }
}
