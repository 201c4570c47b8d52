/*
 * Persists the wizard's settings between sessions as a binary-serialized file in the user's
 * Personal folder. GetObjectData writes a value only when it is set or non-empty. The
 * serialization constructor first creates empty defaults and then reads each key in its own try
 * block, so a key that was never written leaves its default in place. Load installs
 * ConfigurationBinder so that only types from a fixed set of assemblies can be created while
 * reading. The mapping and imported-person parts hold plain dictionaries that their own classes
 * copy to and from the live MapSettings and cardholder list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using OnGuardUtilities.FieldMapping;
using OnGuardMigrationWizard.Utilities.Conversion;

namespace OnGuardMigrationWizard.Model
{
   /// <summary>
   /// Marked Serializable and implementing ISerializable so that BinaryFormatter calls
   /// GetObjectData to write and the protected constructor to read.
   /// </summary>
   [Serializable]
   public class Configuration : ISerializable
   {
      /// <summary>
      /// The sub-objects are created up front so these properties are never null on a new
      /// configuration.
      /// </summary>
      public Configuration() {
         FieldMapping = new FieldMappingConfiguration();
         AccessLevelMapping = new AccessLevelMappingConfiguration();
         ImportedPersons = new ImportedPersonsConfiguration();
         IpsdcuList = new ObservableCollection<IPSDCUData>();
      }

      /// <summary>
      /// The same empty defaults are set before reading, so any key missing from the file leaves an
      /// empty object or collection rather than null.
      /// </summary>
      protected Configuration(SerializationInfo info, StreamingContext context) {
         FieldMapping = new FieldMappingConfiguration();
         AccessLevelMapping = new AccessLevelMappingConfiguration();
         ImportedPersons = new ImportedPersonsConfiguration();
         IpsdcuList = new ObservableCollection<IPSDCUData>();

         
         // SerializationInfo throws when a name is absent; the empty catch leaves SegmentID null,
         // and the same pattern repeats for each value below.
         try {
            SegmentID = info.GetInt32("SegmentID");
         } catch { }
         try {
            BadgeTypeID = info.GetInt32("BadgeTypeID");
         } catch { }
         try {
            ImportPictures = info.GetBoolean("ImportPictures");
         } catch { }
         try {
            FieldMapping.MappingRules = (Dictionary<TruPortalField.FieldType, OnGuardField.FieldType>)info.GetValue("FieldMapping", typeof(Dictionary<TruPortalField.FieldType, OnGuardField.FieldType>));
         } catch { }
         try {
            AccessLevelMapping.MappingRules = (Dictionary<int, int>)info.GetValue("AccessLevelMapping", typeof(Dictionary<int, int>));
         } catch { }
         try {
            ImportedPersons.Persons = (Dictionary<int, Tuple<int, bool>>)info.GetValue("ImportedPersons", typeof(Dictionary<int, Tuple<int, bool>>));
         } catch { }
         try {
            PreConfReportFile = info.GetString("PreConfReportFile");
         } catch { }
         try {
            PanelConfReportFile = info.GetString("PanelConfReportFile");
         } catch { }
         try {
            IpsdcuList = (ObservableCollection<IPSDCUData>)info.GetValue("IpsdcuList", typeof(ObservableCollection<IPSDCUData>));
         } catch { }
         try {
            IPSDCUReportFile = info.GetString("IPSDCUReportFile");
         } catch { }
         try {
            IsPanelMigrated = info.GetBoolean("IsPanelMigrated");
         } catch { }
         try {
            MigratedSerialNumber = info.GetString("MigratedSerialNumber");
         } catch { }
      }

      /// <summary>
      /// Drops the imported-person records and the two report file names, while segment, badge
      /// type, mappings, the IPSDCU list and its report file are kept.
      /// </summary>
      public void CleanupOnReload() {
         ImportedPersons = new ImportedPersonsConfiguration();
         PreConfReportFile = null;
         PanelConfReportFile = null;
      }

      /// <summary>
      /// Each value is written only when present: a null nullable, an empty collection or an empty
      /// string is omitted, so, for example, PreConfReportFile set to "" is reloaded as null.
      /// </summary>
      public void GetObjectData(SerializationInfo info, StreamingContext context) {
         // A non-null int? is boxed as a plain int, which is what GetInt32 reads back in the
         // constructor.
         if (SegmentID != null) {
            info.AddValue("SegmentID", SegmentID);
         }
         if (BadgeTypeID != null) {
            info.AddValue("BadgeTypeID", BadgeTypeID);
         }
         if (ImportPictures != null) {
            info.AddValue("ImportPictures", ImportPictures);
         }
         if (FieldMapping.MappingRules.Count > 0) {
            info.AddValue("FieldMapping", FieldMapping.MappingRules);
         }
         if (AccessLevelMapping.MappingRules.Count > 0) {
            info.AddValue("AccessLevelMapping", AccessLevelMapping.MappingRules);
         }
         if (ImportedPersons.Persons.Count > 0) {
            info.AddValue("ImportedPersons", ImportedPersons.Persons);
         }
         if (!String.IsNullOrEmpty(PreConfReportFile)) {
            info.AddValue("PreConfReportFile", PreConfReportFile);
         }
         if (!String.IsNullOrEmpty(PanelConfReportFile)) {
            info.AddValue("PanelConfReportFile", PanelConfReportFile);
         }
         if (IpsdcuList.Count > 0) {
            info.AddValue("IpsdcuList", IpsdcuList);
         }
         if (!String.IsNullOrEmpty(IPSDCUReportFile)) {
            info.AddValue("IPSDCUReportFile", IPSDCUReportFile);
         }
         if (IsPanelMigrated != null) {
            info.AddValue("IsPanelMigrated", IsPanelMigrated);
         }
         if (!String.IsNullOrEmpty(MigratedSerialNumber)) {
            info.AddValue("MigratedSerialNumber", MigratedSerialNumber);
         }
      }

      /// <summary>
      /// Selected OnGuard segment
      /// </summary>
      public int? SegmentID { get; set; }

      /// <summary>
      /// Selected OnGuard badge type
      /// </summary>
      public int? BadgeTypeID { get; set; }

      /// <summary>
      /// Any cardholder images should be imported
      /// </summary>
      public bool? ImportPictures { get; set; }

      /// <summary>
      /// General field mapping rules
      /// </summary>
      public FieldMappingConfiguration FieldMapping { get; protected set; }

      /// <summary>
      /// Access level mapping rules
      /// </summary>
      public AccessLevelMappingConfiguration AccessLevelMapping { get; protected set; }

      /// <summary>
      /// Imported persons
      /// </summary>
      public ImportedPersonsConfiguration ImportedPersons { get; protected set; }

      /// <summary>
      /// IPSDCU (3000 Reader) List to be converted
      /// </summary>
      public ObservableCollection<IPSDCUData> IpsdcuList { get; protected set; }

      /// <summary>
      /// File name of the XML report with information about the panel before configuration
      /// </summary>
      public string PreConfReportFile { get; set; }

      /// <summary>
      /// File name of the XML report with information about the panel configuration
      /// </summary>
      public string PanelConfReportFile { get; set; }

      /// <summary>
      /// File name of the XML report with information about the IPSDCU conversion
      /// </summary>
      public string IPSDCUReportFile { get; set; }

      /// <summary>
      /// If the panel on OnGuard is already migrated to new panels
      /// </summary>
      public bool? IsPanelMigrated { get; set; }
      /// <summary>
      /// The serial number of the panel on OnGuard after the direct migration
      /// </summary>
      public string MigratedSerialNumber { get; set; }

      /// <summary>
      /// FileMode.Create overwrites any earlier file at the same fixed path.
      /// </summary>
      public void Save() {
         string filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\OnGuardMigrationWizard.cfg";
         using (FileStream stream = new FileStream(filename, FileMode.Create)) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(stream, this);
         }
      }

      /// <summary>
      /// FileMode.Open throws when no file exists, so callers must expect an exception on a first
      /// run.
      /// </summary>
      public static Configuration Load() {
         string filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\OnGuardMigrationWizard.cfg";
         using (FileStream stream = new FileStream(filename, FileMode.Open)) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder must be set before Deserialize so every type named in the stream is
            // checked.
            formatter.Binder = new ConfigurationBinder();
            return (Configuration)formatter.Deserialize(stream);
         }
      }

      /// <summary>
      /// Does nothing when no file exists.
      /// </summary>
      public static void Delete() {
         string filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\OnGuardMigrationWizard.cfg";
         if (File.Exists(filename)) {
            File.Delete(filename);
         }
      }

      /// <summary>
      /// Restricts the types that may be created when the configuration file, or the panel
      /// configuration the login page caches, is read
      /// </summary>
      internal sealed class ConfigurationBinder : SerializationBinder
      {
         /// <summary>
         /// Simple assembly names allowed besides this class's own assembly.
         /// </summary>
         private static readonly string[] AllowedAssemblies = { "mscorlib", "System", "System.Core", "OnGuardUtilities", "CommonUtilities", "CommonWizard" };

         public override Type BindToType(string assemblyName, string typeName) {
            // Parsing the full display name reduces it to its simple name, so version, culture and
            // key token do not affect the check below.
            string name = new AssemblyName(assemblyName).Name;
            if (name != typeof(Configuration).Assembly.GetName().Name && Array.IndexOf(AllowedAssemblies, name) < 0) {
               throw new SerializationException("Type not allowed: " + typeName);
            }
            // Tries the exact assembly-qualified name first, then the simple name, so an allowed
            // assembly of another version still resolves; passing false makes GetType return null
            // instead of throwing.
            Type type = Type.GetType(typeName + ", " + assemblyName, false) ?? Type.GetType(typeName + ", " + name, false);
            // Even inside an allowed assembly, unresolved types, delegates, the delegate
            // serialization holder and types in the System.Security or System.Runtime.Remoting
            // namespaces are refused.
            if (type == null || typeof(Delegate).IsAssignableFrom(type) || typeName.StartsWith("System.DelegateSerializationHolder")
               || (type.Namespace != null && (type.Namespace.StartsWith("System.Security") || type.Namespace.StartsWith("System.Runtime.Remoting")))) {
               throw new SerializationException("Type not allowed: " + typeName);
            }
            return type;
         }
      }
   }
}
