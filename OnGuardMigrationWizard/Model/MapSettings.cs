/*
 * Holds the live mapping state the wizard edits: an OnGuard field map, an access level value map
 * and the list of TruPortal user defined fields that may be mapped. The constructor builds that
 * list from the panel config. Adding or checking a field rule first looks the TruPortal field up
 * in that list and throws ArgumentException when it is absent, so rules can only name fields the
 * panel config gives a name. TruPortalField wraps one user defined field and reads its name and
 * limits from the panel config each time they are asked for.
 */
using OnGuardUtilities.FieldMapping;
using System;
using System.Collections.Generic;
using OnGuardUtilities.API;
using CommonUtilities.PanelConfig;

namespace OnGuardMigrationWizard.Model
{
   public class MapSettings
   {
      /// <summary>
      /// Marker targets for access level rules: CreateNewID keeps the source level's own name, and
      /// DoNotMapID marks a rule that CopyToMap skips.
      /// </summary>
      public const int CreateNewID = -2;
      public const int DoNotMapID = -1;

      public MapSettings(OnGuardManager manager, OGPanelConfig panelConfig) {
         OnGuardManager = manager;
         PanelConfig = panelConfig;
         FieldMap = new OnGuardFieldMap();
         AccessLevelMap = new ValueMap<int, KeyValuePair<int, string>>();

         // List to hold the list of available OnGuard data and TruPortal fields
         List<TruPortalField> available = new List<TruPortalField>();

         // Start filling the list of available TruPortal fields that might be mapped onto OnGuard
         for (TruPortalField.FieldType field = TruPortalField.FieldType.UserDefined1; field <= TruPortalField.FieldType.UserDefined10; field++) {
            // The enum starts at 0, so the text field ID is kUserDefined1 plus the enum value; for
            // example UserDefined3 (2) reads kUserDefined1 + 2.
            string value = panelConfig.GetFieldName(OGTextFieldId.kUserDefined1 + (int)field);
            if (value != null && value.Length > 0) {
               // Only user defined fields that have a name are in the source data so others are not interesting
               available.Add(new TruPortalField(field, panelConfig));
            }
         }
         AvailableTruPortalFields = available;
      }

      /// <summary>
      /// OnGuard manager
      /// </summary>
      public OnGuardManager OnGuardManager { get; protected set; }

      /// <summary>
      /// Ngrouard panel config
      /// </summary>
      public OGPanelConfig PanelConfig { get; protected set; }

      /// <summary>
      /// All field mapping rules
      /// </summary>
      public OnGuardFieldMap FieldMap { get; protected set; }

      /// <summary>
      /// Keyed by source access level ID; each value pairs the target ID, or CreateNewID, with the
      /// name to show.
      /// </summary>
      public ValueMap<int, KeyValuePair<int, string>> AccessLevelMap { get; protected set; }

      /// <summary>
      /// List of all selectable TruPortal fields that might be mapped onto OnGuard
      /// </summary>
      public List<TruPortalField> AvailableTruPortalFields { get; protected set; }

      /// <summary>
      /// Runs the same lookup as AddFieldMappingRule but only asks FieldMap to verify, adding
      /// nothing.
      /// </summary>
      public void VerifyFieldMappingRule(TruPortalField.FieldType from, OnGuardField.FieldType to) {
         TruPortalField value = AvailableTruPortalFields.Find(x => x.Type == from);
         if (value == null) {
            throw new ArgumentException("Invalid truPortal field!", "from");
         }
         FieldMap.VerifyFieldMapping(to, value);
      }

      /// <summary>
      /// The force flag is passed unchanged to FieldMap.AddFieldMapping.
      /// </summary>
      public void AddFieldMappingRule(TruPortalField.FieldType from, OnGuardField.FieldType to, bool force = false) {
         TruPortalField value = AvailableTruPortalFields.Find(x => x.Type == from);
         if (value == null) {
            throw new ArgumentException("Invalid truPortal field!", "from");
         }
         FieldMap.AddFieldMapping(to, value, force);
      }

      public void AddAccessLevelMappingRule(int from, KeyValuePair<int, string> to) {
         AccessLevelMap.AddValueMapping(from, to);
      }

      public void Clear() {
         FieldMap.Clear();
         AccessLevelMap.Clear();
      }
   }

   /// <summary>
   /// One TruPortal user defined field as seen through the OnGuard panel config, with its accessor
   /// built on the matching cardholder text field.
   /// </summary>
   public class TruPortalField : IFieldDescriptor
   {
      public TruPortalField(FieldType type, OGPanelConfig config) {
         Type = type;
         OnGuardPanelConfig = config;
         _configField = GetTextFieldID(type);
         // The field's ID is the enum value, and its accessor reads the matching text field from
         // an OGCardholder.
         Field = new Field<OGCardholder, string>((int)type, x => x.GetTextField(_configField));
      }

      /// <summary>
      /// Only UserDefined1 to UserDefined10 are accepted; any other value, such as a cast integer
      /// 10, throws ArgumentException.
      /// </summary>
      private static OGTextFieldId GetTextFieldID(FieldType type) {
         switch (type) {
         case FieldType.UserDefined1:
         case FieldType.UserDefined2:
         case FieldType.UserDefined3:
         case FieldType.UserDefined4:
         case FieldType.UserDefined5:
         case FieldType.UserDefined6:
         case FieldType.UserDefined7:
         case FieldType.UserDefined8:
         case FieldType.UserDefined9:
         case FieldType.UserDefined10:
            return OGTextFieldId.kUserDefined1 + (int)type;
         default:
            throw new ArgumentException("Invalid field type '" + type + "'", "type");
         }
      }

      private OGTextFieldId _configField;

      public OGPanelConfig OnGuardPanelConfig { get; protected set; }

      /// <summary>
      /// Name and the limits below are read from the panel config on each call, so they follow any
      /// change to that config.
      /// </summary>
      public string Name {
         get {
            return OnGuardPanelConfig.GetFieldName(_configField);
         }
      }

      public FieldType Type { get; protected set; }

      public Field Field { get; protected set; }

      public bool IsNumeric {
         get { return OnGuardPanelConfig.IsFieldNumeric(_configField); }
      }

      public bool IsUnique {
         get { return OnGuardPanelConfig.IsFieldUnique(_configField); }
      }

      public long Max {
         get { return OnGuardPanelConfig.GetFieldLen(_configField); }
      }

      public enum FieldType
      {
         UserDefined1,
         UserDefined2,
         UserDefined3,
         UserDefined4,
         UserDefined5,
         UserDefined6,
         UserDefined7,
         UserDefined8,
         UserDefined9,
         UserDefined10
      }
   }
}
