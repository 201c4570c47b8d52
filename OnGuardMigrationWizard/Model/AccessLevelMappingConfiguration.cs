/*
 * Keeps access level mapping rules as plain source-ID to target-ID pairs that can be saved, and
 * moves them to and from the live value map in MapSettings. CopyToMap rebuilds that map from the
 * stored pairs, looking up a display name for each target; CopyFromMap does the reverse and keeps
 * only the target IDs.
 */
using System.Collections.Generic;

namespace OnGuardMigrationWizard.Model
{
   public class AccessLevelMappingConfiguration
   {
      public AccessLevelMappingConfiguration() {
         MappingRules = new Dictionary<int, int>();
      }

      public Dictionary<int, int> MappingRules { get; set; }

      public void CopyToMap(MapSettings mapSettings) {
         mapSettings.AccessLevelMap.Clear();
         foreach (var rule in MappingRules) {
            CommonUtilities.PanelConfig.OGAccessLevel accessLevel;
            // A rule whose source ID is not among the panel config's OnGuard access levels is
            // dropped without notice.
            if (mapSettings.PanelConfig.OG_AccLevels.TryGetValue(rule.Key, out accessLevel)) {
               switch (rule.Value) {
               case MapSettings.DoNotMapID:
                  break;
               case MapSettings.CreateNewID:
                  // The CreateNewID marker stays the target key and is paired with the source
                  // level's own name.
                  mapSettings.AddAccessLevelMappingRule(rule.Key, new KeyValuePair<int, string>(rule.Value, accessLevel.name));
                  break;
               default:
                  try {
                     // Any failure here, such as no OnGuard access level having that target ID, is
                     // swallowed and the rule is left out of the map.
                     mapSettings.AddAccessLevelMappingRule(rule.Key, new KeyValuePair<int, string>(rule.Value, mapSettings.OnGuardManager.AccessLevels.Find(x => x.ID == rule.Value).Name));
                  } catch { }
                  break;
               }
            }
         }
      }

      public void CopyFromMap(MapSettings mapSettings) {
         MappingRules.Clear();
         foreach (var rule in mapSettings.AccessLevelMap.MappingRules) {
            // Only the target ID is kept; the name is looked up again by CopyToMap on the next
            // load.
            MappingRules.Add(rule.Key, rule.Value.Key);
         }
      }
   }
}
