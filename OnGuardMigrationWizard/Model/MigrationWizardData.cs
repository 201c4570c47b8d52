/*
 * Shared state passed between the wizard pages: login details, source and target panel configs,
 * reports, the OnGuard manager, live mapping settings and the cardholder list, next to the
 * persisted Configuration. Most settable properties raise PropertyChanged for bound views, though
 * Configuration and ConfigLoaded do not. SegmentName, BadgeTypeName and AccessLevelMapping turn
 * stored IDs into display names and fall back to an empty string or null when anything fails.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using OnGuardUtilities.API;
using OnGuardMigrationWizard.Utilities.ConfigReport;
using CommonUtilities.PanelConfig;
using OnGuardUtilities.FieldMapping;

namespace OnGuardMigrationWizard.Model
{
   public class MigrationWizardData : ObservableObject
   {
      private string _username;
      private string _password;
      private string _ipAddress;
      private WSPanelConfig _wsConfig;
      private OGPanelConfig _ogConfig;
      private PanelConfReport _configReport;
      private PreConfReport _preConfigReport;
      private OnGuardManager _onGuardManager;
      private MapSettings _mapSettings;
      private List<OnGuardMappedCardholder> _onGuardMappedCardholders;

      /// <summary>
      /// Configuration is not created here and stays null until it is assigned.
      /// </summary>
      public MigrationWizardData() {
         OnGuardMappedCardholders = new List<OnGuardMappedCardholder>();
      }

      /// <summary>
      /// Replaces the cardholder list, which notifies bound views, then clears the imported data in
      /// Configuration; the catch covers a Configuration that is still null.
      /// </summary>
      public void CleanupOnReload() {
         OnGuardMappedCardholders = new List<OnGuardMappedCardholder>();
         try {
            Configuration.CleanupOnReload();
         } catch { }
      }

      /// <summary>
      /// Configuration that user can load and modify with the wizard prior to import
      /// </summary>
      public Configuration Configuration { get; set; }

      #region General

      /// <summary>
      /// OnGuard username
      /// </summary>
      public string Username {
         get { return _username; }
         set {
            _username = value;
            RaisePropertyChanged(() => Username);
         }
      }

      /// <summary>
      /// OnGuard password
      /// </summary>
      public string Password {
         get { return _password; }
         set {
            _password = value;
            RaisePropertyChanged(() => Password);
         }
      }

      /// <summary>
      /// OnGuard IP address
      /// </summary>
      public string IpAddress {
         get { return _ipAddress; }
         set {
            _ipAddress = value;
            RaisePropertyChanged(() => IpAddress);
         }
      }

      /// <summary>
      /// Flag indicating that the configuration has been loaded
      /// </summary>
      public bool ConfigLoaded { get; set; }

      #endregion

      #region Import

      /// <summary>
      /// The source panel where we import the data from
      /// </summary>
      public WSPanelConfig WSConfig { get { return _wsConfig; } set { _wsConfig = value; RaisePropertyChanged("WSConfig"); } }

      /// <summary>
      /// The target panel where we import into
      /// </summary>
      public OGPanelConfig OGConfig { get { return _ogConfig; } set { _ogConfig = value; RaisePropertyChanged("OGConfig"); } }

      /// <summary>
      /// Report for OnGuard configuration changes
      /// </summary>
      public PanelConfReport ConfigReport { get { return _configReport; } set { _configReport = value; RaisePropertyChanged("ConfigReport"); } }

      /// <summary>
      /// Segment name related to the configuration ID
      /// </summary>
      /// <returns></returns>
      public string SegmentName() {
         try {
            // With no segment chosen, -1 is searched for; any failure, such as no matching
            // segment, gives an empty string.
            return OnGuardManager.Segments.Find(it => it.ID == Configuration.SegmentID.GetValueOrDefault(-1)).Name ?? string.Empty;
         } catch {
            return string.Empty;
         }
      }

      /// <summary>
      /// Badge type name related to the selected badge type ID 
      /// </summary>
      /// <returns></returns>
      public string BadgeTypeName() {
         try {
            // Uses the manager's SelectedBadgeType, not Configuration.BadgeTypeID.
            return OnGuardManager.BadgeTypes.Find(it => it.ID == OnGuardManager.SelectedBadgeType).Name ?? string.Empty;
         } catch {
            return string.Empty;
         }
      }

      #endregion

      #region Field mapping

      public Dictionary<int, string> AccessLevelMapping() {
         // This runs outside the try block, so a null manager or duplicate level IDs raise an
         // exception to the caller instead of giving null.
         Dictionary<int, string> dict = OnGuardManager.AccessLevels.ToDictionary(it => it.ID, it => it.Name);
         try {
            // DoNotMapID rules are dropped, CreateNewID takes the source group's name and other
            // targets take the OnGuard level name, with unknown IDs giving an empty string. For
            // example, {5: -2, 7: 12, 8: -1} gives {5: source group 5's name, 7: level 12's name}.
            return Configuration.AccessLevelMapping.MappingRules.Where(mp => mp.Value != MapSettings.DoNotMapID).
               ToDictionary(mp => mp.Key, mp => mp.Value == MapSettings.CreateNewID ? (WSConfig.AccGrpDict.ContainsKey(mp.Key) ? WSConfig.AccGrpDict[mp.Key].name : string.Empty) : (dict.ContainsKey(mp.Value) ? dict[mp.Value] : string.Empty));
         } catch {
            // Null means the rules could not be read, for example because Configuration or
            // WSConfig is null.
            return null;
         }
      }

      #endregion

      #region Pre configuration

      public PreConfReport PreConfigReport {
         get { return _preConfigReport; }
         set { _preConfigReport = value; RaisePropertyChanged("PreConfigReport"); }
      }

      #endregion

      public OnGuardManager OnGuardManager {
         get { return _onGuardManager; }
         set { _onGuardManager = value; RaisePropertyChanged("OnGuardManager"); }
      }

      public MapSettings MapSettings {
         get { return _mapSettings; }
         set { _mapSettings = value; RaisePropertyChanged("MapSettings"); }
      }

      /// <summary>
      /// Notification fires only when the list is replaced, not when its contents change.
      /// </summary>
      public List<OnGuardMappedCardholder> OnGuardMappedCardholders {
         get { return _onGuardMappedCardholders; }
         set { _onGuardMappedCardholders = value; RaisePropertyChanged("OnGuardMappedCardholders"); }
      }
   }
}
