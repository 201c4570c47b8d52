/*
 * Presents one source cardholder as person fields ready for import. The three name fields are read
 * directly from the cardholder's text fields. Every other field goes through the OnGuardFieldMap.
 * Import results are written back by callers through ImportedID and ImportedWithErrors.
 */
using CommonUtilities.PanelConfig;
using System.Linq;


namespace OnGuardUtilities.FieldMapping
{
    public class OnGuardMappedCardholder
    {
        private OnGuardFieldMap _fieldMap;

        public OnGuardMappedCardholder(int id, OGCardholder cardholder, OnGuardFieldMap fieldMap)
        {
            _fieldMap = fieldMap;
            ID = id;
            Cardholder = cardholder;
            // ImportedID starts at -1 and ImportedWithErrors at false; callers set both after an
            // import attempt.
            ImportedID = -1;
            ImportedWithErrors = false;
        }

        public OGCardholder Cardholder { get; protected set; }

        public int ID { get; protected set; }

        public int ImportedID { get; set; }

        public bool ImportedWithErrors { get; set; }

        /// <summary>
        /// The name fields bypass the field map, so they are returned even when no mapping was
        /// added for them.
        /// </summary>
        public string FirstName { get { return Cardholder.GetTextField(OGTextFieldId.kFirstName); } }

        public string MiddleName { get { return Cardholder.GetTextField(OGTextFieldId.kMiddleName); } }

        public string LastName { get { return Cardholder.GetTextField(OGTextFieldId.kLastName); } }

        /// <summary>
        /// Mapped properties are recomputed on every read. They return null when the type is
        /// unmapped, and throw FormatException when the value cannot be converted to a string.
        /// </summary>
        public string SSNO { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.SSNO, Cardholder); } }

        public string Address { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Address, Cardholder); } }

        public string City { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.City, Cardholder); } }

        public string State { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.State, Cardholder); } }

        public string Zip { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Zip, Cardholder); } }

        public string Phone { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Phone, Cardholder); } }

        public string OfficePhone { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.OfficePhone, Cardholder); } }

        public string Email { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Email, Cardholder); } }

        public string Title { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Title, Cardholder); } }

        public string Department { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Department, Cardholder); } }

        public string Division { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Division, Cardholder); } }

        public string Location { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Location, Cardholder); } }

        public string Building { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Building, Cardholder); } }

        public string Floor { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Floor, Cardholder); } }

        public string Extension { get { return _fieldMap.GetValue<string>(OnGuardField.FieldType.Extension, Cardholder); } }
    }
}
