/*
 * Stores field mapping rules as TruPortal-to-OnGuard field type pairs so they can be saved, and
 * moves them to and from MapSettings.FieldMap.
 */
using OnGuardUtilities.FieldMapping;
using System.Collections.Generic;

namespace OnGuardMigrationWizard.Model
{
   public class FieldMappingConfiguration
   {
      public FieldMappingConfiguration() {
         MappingRules = new Dictionary<TruPortalField.FieldType, OnGuardField.FieldType>();
      }

      public Dictionary<TruPortalField.FieldType, OnGuardField.FieldType> MappingRules { get; set; }

      public void CopyToMap(MapSettings mapSettings) {
         mapSettings.FieldMap.Clear();
         foreach (var rule in MappingRules) {
            try {
               // Rules are added with force set; any rule that fails, such as a TruPortal field no
               // longer in AvailableTruPortalFields, is skipped.
               mapSettings.AddFieldMappingRule(rule.Key, rule.Value, true);
            } catch { }
         }
      }

      public void CopyFromMap(MapSettings mapSettings) {
         MappingRules.Clear();
         foreach (var rule in mapSettings.FieldMap.MappingRules) {
            // The live map is keyed by the OnGuard field, so key and value swap here; two OnGuard
            // fields fed from the same TruPortal field make Add throw on the duplicate key.
            MappingRules.Add((TruPortalField.FieldType)rule.Value.ID, (OnGuardField.FieldType)rule.Key);
         }
      }
   }
}
