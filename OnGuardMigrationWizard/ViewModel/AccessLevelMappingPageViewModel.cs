/*
 * Backs a wizard page where each TruPortal access level read from OGConfig is mapped to an OnGuard
 * access level, to a do-not-map entry or to a create-new entry. OnEnterPage rebuilds the shared
 * OnGuard choice lists when the OnGuard manager has changed. It then creates one MappingRule per
 * TruPortal level, seeded from the saved configuration. Each MappingRule checks its choice as it
 * is set and registers itself in a static dictionary keyed by OnGuard ID, so rules that share a
 * target flag each other as duplicated. The two converters turn a rule's error set into tooltip
 * text and icon visibility, and any error blocks moving forward. Leaving the page writes the rules
 * into MapSettings and the configuration cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Resources;
using OnGuardUtilities.API;

namespace OnGuardMigrationWizard.ViewModel
{
  /// <summary>
  /// Builds tooltip text from a rule's error set, with one localized message per error; a null or
  /// empty set gives an empty string.
  /// </summary>
  public class ErrorStringToImageTooltipConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var errorSet = (HashSet<AccessLevelMappingPageViewModel.MappingRule.ErrorType>)value;

      if (errorSet == null || errorSet.Count == 0)
      {
        return "";
      }

      int amount = 0;
      System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

      foreach (AccessLevelMappingPageViewModel.MappingRule.ErrorType type in errorSet)
      {
        switch (type)
        {
          case AccessLevelMappingPageViewModel.MappingRule.ErrorType.Duplicated:
            strBuilder.Append(StringResources.AccessLevelMappingErrorDuplicated);
            break;
          case AccessLevelMappingPageViewModel.MappingRule.ErrorType.InvalidID:
            strBuilder.Append(StringResources.AccessLevelMappingErrorInvalidID);
            break;
          case AccessLevelMappingPageViewModel.MappingRule.ErrorType.InvalidSegment:
            strBuilder.Append(StringResources.AccessLevelMappingErrorInvalidSegment);
            break;
        }

        // amount counts the errors handled so far, and a newline goes in only when more remain, so
        // a set of two errors yields two messages joined by one newline with none trailing.
        if (++amount != errorSet.Count)
        {
          strBuilder.Append("\n");
        }
      }

      return strBuilder.ToString();
    }

    /// <summary>
    /// Converting back is not supported; the binding just receives null.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }

  public class ErrorStringToImageVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var errorSet = (HashSet<AccessLevelMappingPageViewModel.MappingRule.ErrorType>)value;

      // Hidden rather than Collapsed keeps the icon's layout space when there are no errors.
      return errorSet == null || errorSet.Count == 0 ? Visibility.Hidden : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }

  public class AccessLevelMappingPageViewModel : CommonWizard.ViewModel.WizardPageViewModel
  {
    private MigrationWizardData _wizardData;
    private bool _hasPanelConfigChanged;
    private bool _hasOnGuardManagerChanged;
    private List<MappingRule> _mappingRules;
    private List<AccessLevelComboBoxItem> _ogAccessLevels;
    private List<AccessLevelComboBoxItem> _ogAccessLevelsWithoutCreate;

    /// <summary>
    /// Combo-box entry for an OnGuard access level. It is built either from a manager list item or
    /// from an ID and name alone; the second form, used for the do-not-map, create-new and
    /// placeholder entries, has no item.
    /// </summary>
    public class AccessLevelComboBoxItem
    {
      /// <summary>
      /// Shared by every item and read by IsEnabled, so OnEnterPage must assign it before items are
      /// built or checked.
      /// </summary>
      public static OnGuardManager OnGuardManager;

      private OnGuardManager.ListItem _item;

      ////////////////////////////////////////////////////////////////////////////
      public AccessLevelComboBoxItem(OnGuardManager.ListItem item)
      {
        this._item = item;

        ID = item.ID;
        Name = item.Name;
      }

      ////////////////////////////////////////////////////////////////////////////
      public AccessLevelComboBoxItem(int id, String name)
      {
        ID = id;
        Name = name;
      }

      ////////////////////////////////////////////////////////////////////////////
      public Int32 ID { get; protected set; }
      public String Name { get; protected set; }
      /// <summary>
      /// An entry counts as enabled when it has no underlying item, its item has no segment, the
      /// segment ID is -1, or the segment matches the manager's selected segment; a rule that picks
      /// a disabled entry gets InvalidSegment.
      /// </summary>
      public Boolean IsEnabled => _item == null || (_item.Segment == null || _item.Segment.ID == -1 || _item.Segment.ID == OnGuardManager.SelectedSegment);
    }

    /// <summary>
    /// One row of the page: a TruPortal access level, its chosen OnGuard entry and the errors found
    /// for that choice.
    /// </summary>
    public class MappingRule : ObservableObject
    {
      public enum ErrorType
      {
        Duplicated,
        InvalidSegment,
        InvalidID
      }

      /// <summary>
      /// Static, so every rule on the page shares it: it maps an OnGuard ID to the rules currently
      /// pointing at that ID. OnEnterPage clears it before rebuilding, because stale rules left in
      /// it would mark the new ones as duplicated.
      /// </summary>
      public static Dictionary<int, List<MappingRule>> DuplicatedMappings = new Dictionary<int, List<MappingRule>>();

      private List<AccessLevelComboBoxItem> _ogAccessLevels;
      private List<AccessLevelComboBoxItem> _ogAccessLevelsWithoutCreate;
      /// <summary>
      /// OnGuard level whose name equals the TruPortal level's name, or null. When it is set, the
      /// rule offers the list without create-new and resolves create-new to this level.
      /// </summary>
      private AccessLevelComboBoxItem _nameDuplicated;

      public KeyValuePair<Int32, String> TruPortalAccessLevel { get; set; }

      public AccessLevelComboBoxItem OnGuardAccessLevel { get; protected set; }

      public HashSet<ErrorType> Errors { get; protected set; }

      ////////////////////////////////////////////////////////////////////////////
      public MappingRule(KeyValuePair<Int32, String> tpAccessLevel, Int32 ogAccessLevel,
        List<AccessLevelComboBoxItem> ogAccessLevels, List<AccessLevelComboBoxItem> ogAccessLevelsWithoutCreate)
      {
        _ogAccessLevels = ogAccessLevels;
        _ogAccessLevelsWithoutCreate = ogAccessLevelsWithoutCreate;
        // string.Equals compares ordinally and case-sensitively. _nameDuplicated and Errors must
        // be set before OnGuardAccessLevelID below, because its setter reads both.
        _nameDuplicated = ogAccessLevelsWithoutCreate.Find(x => x.Name.Equals(tpAccessLevel.Value));
        Errors = new HashSet<ErrorType>();

        if (_nameDuplicated != null)
        {
          // A saved value of 0 means nothing was saved. Example: TruPortal "Lobby" with an
          // existing OnGuard "Lobby" of ID 7 resolves to 7 when the saved value is 0 or
          // create-new; a saved 12 stays 12.
          OnGuardAccessLevelID = ogAccessLevel == 0 || ogAccessLevel == MapSettings.CreateNewID ? _nameDuplicated.ID : ogAccessLevel;
        }
        else
        {
          // With no name match, 0 becomes create-new, and any other saved ID is kept and checked
          // by the setter.
          OnGuardAccessLevelID = ogAccessLevel == 0 ? MapSettings.CreateNewID : ogAccessLevel;
        }

        TruPortalAccessLevel = tpAccessLevel;
      }

      public Int32 OnGuardAccessLevelID
      {
        get { return OnGuardAccessLevel.ID; }
        set
        {
          // Errors are rebuilt from scratch for every choice. The rule is also taken out of the
          // duplicate index under its previous ID; that step does nothing on the constructor's
          // first call, because OnGuardAccessLevel is still null then.
          Errors.Clear();

          RemoveFromDuplicatedMappingsList();

          if (value == MapSettings.DoNotMapID)
          {
            // Do not map
            OnGuardAccessLevel = _ogAccessLevels[0];
          }
          else if (value == MapSettings.CreateNewID)
          {
            // Create new item (-2 will also be arriving in the import process as the id of the new item created)

            // This is here just in case the import is re-run by a user again, we dont want to create the same access level again
            // so we find the duplicated and say it has the same id as that one.
            OnGuardAccessLevel = _ogAccessLevels[1];
            // Re-enters this setter with the matching level's ID, which replaces the create-new
            // entry, clears the errors again and registers the rule under that ID.
            if (_nameDuplicated != null)
            {
              OnGuardAccessLevelID = _nameDuplicated.ID;
            }
          }
          else
          {
            // Searches the list this rule displays, which lacks create-new when a name match
            // exists; the entry found supplies the name that SaveMappings stores.
            var matched = OnGuardAccessLevels.Find(x => x.ID == value);
            if (matched != null)
            {
              OnGuardAccessLevel = matched;

              // Check if its in the segment
              if (!matched.IsEnabled)
              {
                Errors.Add(ErrorType.InvalidSegment);
              }

              AddToDuplicatedMappingsList();
            }
            else
            {
              // This should never happen
              OnGuardAccessLevel = new AccessLevelComboBoxItem(value, string.Empty);
              // The placeholder keeps the unknown ID so it is still shown and saved, while the
              // error blocks CanNavigateNext.
              Errors.Add(ErrorType.InvalidID);
            }
          }

          // Clear and Add change the set without notifying, so Errors is raised here explicitly.
          RaisePropertyChanged(() => Errors);
          RaisePropertyChanged(() => OnGuardAccessLevelID);
        }
      }

      public List<AccessLevelComboBoxItem> OnGuardAccessLevels => _nameDuplicated == null ? _ogAccessLevels : _ogAccessLevelsWithoutCreate;

      /////////////////////////////////////////////////////////////////////////////
      //
      /////////////////////////////////////////////////////////////////////////////
      private void AddToDuplicatedMappingsList()
      {
        // Only IDs of zero or more are tracked, so entries with negative IDs never count as
        // duplicates.
        if (OnGuardAccessLevel != null && OnGuardAccessLevel.ID >= 0)
        {
          List<MappingRule> result;
          if (DuplicatedMappings.TryGetValue(OnGuardAccessLevel.ID, out result))
          {
            result.Add(this);

            // Example: rules A and B both choose ID 5. A creates the list [A], then B is appended,
            // making two entries, so both get Duplicated.
            if (result.Count > 1)
            {
              result.ForEach(x => x.SetError(ErrorType.Duplicated));
            }
          }
          else
          {
            DuplicatedMappings.Add(OnGuardAccessLevel.ID, new List<MappingRule>() {this});
          }
        }
      }

      /////////////////////////////////////////////////////////////////////////////
      //
      /////////////////////////////////////////////////////////////////////////////
      private void RemoveFromDuplicatedMappingsList()
      {
        // Works from the previous OnGuardAccessLevel, so it has to run before the setter replaces
        // that value.
        if (OnGuardAccessLevel != null && OnGuardAccessLevel.ID >= 0)
        {
          List<MappingRule> result;
          if (DuplicatedMappings.TryGetValue(OnGuardAccessLevel.ID, out result))
          {
            result.Remove(this);
            SetError(ErrorType.Duplicated, false);

            // Example: A, B and C share ID 5 and A moves away; B and C stay Duplicated. If only B
            // were left, its flag would be cleared, and an emptied list is removed from the
            // dictionary.
            if (result.Count == 1)
            {
              result[0].SetError(ErrorType.Duplicated, false);
            }
            else if (result.Count == 0)
            {
              DuplicatedMappings.Remove(OnGuardAccessLevel.ID);
            }
          }
        }
      }

      /////////////////////////////////////////////////////////////////////////////
      //
      /////////////////////////////////////////////////////////////////////////////
      private void SetError(ErrorType type, bool set = true)
      {
        // HashSet Add and Remove report whether the set changed, so the notification fires only on
        // a real change.
        bool modified = set ? Errors.Add(type) : Errors.Remove(type);
        if (modified)
        {
          RaisePropertyChanged(() => Errors);
        }
      }
    }

    ////////////////////////////////////////////////////////////////////////////
    public AccessLevelMappingPageViewModel(MigrationWizardData wizardData)
    {
      _wizardData = wizardData;
      _mappingRules = new List<MappingRule>();
      _ogAccessLevels = new List<AccessLevelComboBoxItem>();
      _ogAccessLevelsWithoutCreate = new List<AccessLevelComboBoxItem>();
      PageName = StringResources.AccessLevelMappingPageTitle;
      // Both start true so the first OnEnterPage loads the OnGuard choice list.
      _hasPanelConfigChanged = _hasOnGuardManagerChanged = true;
      wizardData.PropertyChanged += WizardDataPropertyChanged;
    }

    ////////////////////////////////////////////////////////////////////////////
    public void WizardDataPropertyChanged(Object sender, PropertyChangedEventArgs e)
    {
      // OnEnterPage reads the OnGuard-manager flag to decide whether the choice lists must be
      // rebuilt.
      if (e.PropertyName.Equals("OGConfig")) _hasPanelConfigChanged = true;
      else if (e.PropertyName.Equals("OnGuardManager")) _hasOnGuardManagerChanged = true;
    }

    ////////////////////////////////////////////////////////////////////////////
    public List<MappingRule> MappingRules
    {
      get { return _mappingRules; }
      protected set
      {
        _mappingRules = value;
        RaisePropertyChanged(() => MappingRules);
      }
    }

    ////////////////////////////////////////////////////////////////////////////
    public List<AccessLevelComboBoxItem> OnGuardAccessLevels
    {
      get { return _ogAccessLevels; }
      protected set
      {
        // The passed list is modified in place: do-not-map goes to index 0 and create-new to index
        // 1, the positions the MappingRule setter indexes. The without-create list is the same
        // object refilled, so rules already holding it see the new contents. A null value keeps
        // both lists and only raises the notification.
        if (value != null)
        {
          value.Insert(0, new AccessLevelComboBoxItem(MapSettings.DoNotMapID, StringResources.DoNotMap));
          value.Insert(1, new AccessLevelComboBoxItem(MapSettings.CreateNewID, StringResources.CreateNew));
          _ogAccessLevels = value;

          _ogAccessLevelsWithoutCreate.Clear();
          _ogAccessLevelsWithoutCreate.AddRange(value);
          _ogAccessLevelsWithoutCreate.RemoveAt(1);
        }

        RaisePropertyChanged(() => OnGuardAccessLevels);
      }
    }

    /// <summary>
    /// Moving forward is allowed only while no rule has any error.
    /// </summary>
    public override bool CanNavigateNext => MappingRules.Find(x => x.Errors != null && x.Errors.Count > 0) == null;

    public override void OnEnterPage()
    {
      if (_hasOnGuardManagerChanged)
      {
        // Assigned before the items are built so that IsEnabled checks the new manager's selected
        // segment.
        AccessLevelComboBoxItem.OnGuardManager = _wizardData.OnGuardManager;
        OnGuardAccessLevels = (from x in _wizardData.OnGuardManager.AccessLevels
                               select new AccessLevelComboBoxItem(x)
                               into y
                               orderby y.Name
                               select y)
                               .ToList();
        _hasOnGuardManagerChanged = false;
      }

      // This must come before any rule is created, because each constructor registers its rule in
      // this static index.
      MappingRule.DuplicatedMappings.Clear();
      var newList = new List<MappingRule>();

      foreach (var tpAccessLevel in _wizardData.OGConfig.OG_AccLevels)
      {
        int value = 0;
        // A missing key leaves value at 0, which the MappingRule constructor reads as no saved
        // mapping.
        _wizardData.Configuration.AccessLevelMapping.MappingRules.TryGetValue(tpAccessLevel.Key, out value);

        newList.Add(new MappingRule(
          new KeyValuePair<int, string>(tpAccessLevel.Key, tpAccessLevel.Value.name), 
          value,
          this._ogAccessLevels,
          _ogAccessLevelsWithoutCreate));
      }

      MappingRules = newList;
      _hasPanelConfigChanged = false;
    }

    /// <summary>
    /// Rebuilds MapSettings' access-level map from the rules, copies it into the configuration and
    /// saves. A save failure only warns, and the result is true in every case, so navigation never
    /// stops here.
    /// </summary>
    public bool SaveMappings()
    {
      // Cleared first so that no stale entries remain; every rule then stores its selected entry's
      // ID and name, sentinel entries included.
      _wizardData.MapSettings.AccessLevelMap.Clear();
      MappingRules.ForEach(x =>
      {
        _wizardData.MapSettings.AddAccessLevelMappingRule(x.TruPortalAccessLevel.Key,
          new KeyValuePair<int, string>(x.OnGuardAccessLevel.ID, x.OnGuardAccessLevel.Name));
      });

      _wizardData.Configuration.AccessLevelMapping.CopyFromMap(_wizardData.MapSettings);

      //Save configuration cache
      try
      {
        _wizardData.Configuration.Save();
      }
      catch
      {
        Dialogs.Warn(StringResources.UnableToSaveConfigCache);
      }

      return true;
    }


    public override void OnExit()
    {
      SaveMappings();
    }

    public override bool OnNavigateNext()
    {
      //Check if any mapping is null (-1)
      if (MappingRules.Find(x => x.OnGuardAccessLevelID == MapSettings.DoNotMapID) != null &&
        !Dialogs.AskYesNo(StringResources.ExitMappingPageEmptyMappingQuestion))
        return false;

      return SaveMappings();
    }

    public override bool OnNavigatePrevious()
    {
      // Going back also saves, so OnEnterPage, which rebuilds the rules from the configuration,
      // shows these choices when the page is reopened.
      return SaveMappings();
    }
  }
}
