/*
 * Backs a wizard page that maps each available TruPortal field to one OnGuard field, or to
 * do-not-map (-1). When the map settings have changed, OnEnterPage builds one MappingRule per
 * field in MapSettings.AvailableTruPortalFields and seeds its choice from the saved configuration.
 * Each rule's OnGuardFieldID setter keeps OnGuard targets unique across the parent's rules and
 * stores verification failures as bit flags in ErrorCode. Moving forward rebuilds
 * MapSettings.FieldMap from the mapped rules and saves the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Resources;
using OnGuardUtilities.FieldMapping;

namespace OnGuardMigrationWizard.ViewModel
{
  public class FieldMappingPageViewModel : CommonWizard.ViewModel.WizardPageViewModel
  {
    private bool _hasMapSettingsChanged;
    private List<MappingRule> _mappingRules;

      public class MappingRule : ObservableObject
      {
        /// <summary>
        /// Display names for the choices, keyed by OnGuard field type as an int and shared by all
        /// rules; -1 is the do-not-map entry.
        /// </summary>
        static readonly Dictionary<int, string> _onGuardFields = new Dictionary<int, string>
        {
          { -1, StringResources.DoNotMap },
          { (int)OnGuardField.FieldType.SSNO, StringResources.CardholderID },
          { (int)OnGuardField.FieldType.Address, StringResources.Address },
          { (int)OnGuardField.FieldType.City, StringResources.City },
          { (int)OnGuardField.FieldType.State, StringResources.State },
          { (int)OnGuardField.FieldType.Zip, StringResources.Zip },
          { (int)OnGuardField.FieldType.Phone, StringResources.Phone },
          { (int)OnGuardField.FieldType.OfficePhone, StringResources.OfficePhone },
          { (int)OnGuardField.FieldType.Email, StringResources.Email },
          { (int)OnGuardField.FieldType.Title, StringResources.Title },
          { (int)OnGuardField.FieldType.Department, StringResources.Department },
          { (int)OnGuardField.FieldType.Division, StringResources.Division },
          { (int)OnGuardField.FieldType.Location, StringResources.Location },
          { (int)OnGuardField.FieldType.Building, StringResources.Building },
          { (int)OnGuardField.FieldType.Floor, StringResources.Floor },
          { (int)OnGuardField.FieldType.Extension, StringResources.Extension },
        };

        private FieldMappingPageViewModel _parent;
        private int _onGuardFieldID;
        /// <summary>
        /// Bit flags: 1 means not unique, 2 not convertible, 4 invalid value, and 8 an undefined
        /// type or any other verification failure; 0 means no error.
        /// </summary>
        private uint _errorCode;

        /////////////////////////////////////////////////////////////////////////////
        //
        /////////////////////////////////////////////////////////////////////////////
        public MappingRule(Model.TruPortalField truPortalField, FieldMappingPageViewModel parent)
        {
          _parent = parent;
          TruPortalField = truPortalField;
          // Goes through the setter with -1, which skips the scan over the parent's rules and the
          // verification, leaving ErrorCode at 0.
          OnGuardFieldID = -1;
        }

        /////////////////////////////////////////////////////////////////////////////
        //
        /////////////////////////////////////////////////////////////////////////////
        public Model.TruPortalField TruPortalField { get; protected set; }
        public Dictionary<int, string> OnGuardFields => _onGuardFields;

        /////////////////////////////////////////////////////////////////////////////
        //
        /////////////////////////////////////////////////////////////////////////////
        public uint ErrorCode
        {
          get { return _errorCode; }
          protected set
          {
            _errorCode = value;
            RaisePropertyChanged(() => ErrorCode);
          }
        }

        public int OnGuardFieldID
        {
          get { return _onGuardFieldID; }
          set
          {
            UInt32 errorCode = 0;
            if (value != -1)
            {
              if (typeof(OnGuardField.FieldType).IsEnumDefined(value))
              {
                // Delete the attribute with the same onGuardFieldName if it exists (to keep uniqueness between attribs)
                foreach (MappingRule rule in _parent.MappingRules)
                {
                  if (rule.OnGuardFieldID == value)
                    rule.OnGuardFieldID = -1;
                }

                try
                {
                  _parent.WizardData.MapSettings.VerifyFieldMappingRule(TruPortalField.Type, (OnGuardField.FieldType)value);
                }
                catch (OnGuardFieldVerificationException e)
                {
                  // Example: a failure that is both not unique and has an invalid value gives 1 |
                  // 4 = 5.
                  errorCode = (uint)((e.IsNotUnique ? 1 : 0) |
                                     (e.IsNotConvertible ? 2 : 0) |
                                     (e.HasInvalidValue ? 4 : 0));
                }
                catch
                {
                  errorCode = 8;
                }
              }
              else
              {
                errorCode = 8;
              }
            }

            // The value is stored even when it has errors, so the choice stays visible and
            // ErrorCode explains what is wrong with it.
            _onGuardFieldID = value;
            ErrorCode = errorCode;
            RaisePropertyChanged(() => OnGuardFieldID);
          }
        }

        public string OnGuardFieldName
        {
          get 
          {
            string result;
            // IDs missing from the table, such as an undefined value, display as do-not-map.
            return _onGuardFields.TryGetValue(OnGuardFieldID, out result)
              ? result
              : StringResources.DoNotMap;
          }
        }
      } //End MappingRule

      /////////////////////////////////////////////////////////////////////////////
      //
      /////////////////////////////////////////////////////////////////////////////
      public FieldMappingPageViewModel(Model.MigrationWizardData wizardData)
    {
      WizardData = wizardData;
      MappingRules = new List<MappingRule>();

      PageName = StringResources.FieldMappingPageTitle;
      // Starts true so the first entry to the page builds the rules.
      _hasMapSettingsChanged = true;

      wizardData.PropertyChanged += WizardDataPropertyChanged;
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    /////////////////////////////////////////////////////////////////////////////
    public void WizardDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("MapSettings")) _hasMapSettingsChanged = true;
    }

    public Model.MigrationWizardData WizardData { get; protected set; }
    public List<MappingRule> MappingRules
    {
      get { return _mappingRules; }
      protected set
      {
        _mappingRules = value;
        RaisePropertyChanged(() => MappingRules);
      }
    }

    /// <summary>
    /// The mask clears bits 2 and 4, so only not-unique (1) and other failures (8) block; for
    /// example, ErrorCode 6 passes, while 5 and 8 do not.
    /// </summary>
    public override bool CanNavigateNext => MappingRules.Find(x => ((x.ErrorCode & ~((1<<1) | (1<<2)))) > 0) == null;

    public override void OnEnterPage()
    {
      if (_hasMapSettingsChanged)
      {
        var mappingRules = new List<MappingRule>();
        foreach (var field in WizardData.MapSettings.AvailableTruPortalFields)
        {
          MappingRule rule = new MappingRule(field, this);

          try
          {
            // First throws when the configuration has no entry for this field type, and the empty
            // catch then leaves the rule at -1.
            rule.OnGuardFieldID = (int)WizardData.Configuration.FieldMapping.MappingRules.First(x => x.Key == field.Type).Value;
          }
          catch { } //fail silently and ignore it - its going to look blank anyway

          mappingRules.Add(rule);
        }

        MappingRules = mappingRules;
        _hasMapSettingsChanged = false;
      }
    }

    public override void OnExit()
    {
      // Saves with no catch, unlike the forward path, so a save failure here propagates to the
      // caller.
      WizardData.Configuration.Save();
    }

    public override bool OnNavigateNext()
    {
      //Check if any mapping is null (-1)
      if (MappingRules.Find(x => x.OnGuardFieldID == -1) != null &&
        !Dialogs.AskYesNo(StringResources.ExitMappingPageEmptyMappingQuestion))
        return false;

      //AddFieldMappingRule checks if any error is thrown and its handled in the mapping rule override
      WizardData.MapSettings.FieldMap.Clear();
      // Only mapped rules are added. Any exception returns false and keeps the user on the page,
      // and rules added before it stay in FieldMap.
      foreach (var rule in MappingRules)
      {
        if (rule.OnGuardFieldID != -1)
        {
          try
          {
            WizardData.MapSettings.AddFieldMappingRule(rule.TruPortalField.Type, (OnGuardField.FieldType)rule.OnGuardFieldID, true);
          }
          catch
          {
            return false;
          }
        }
      }

      // Copying into the configuration lets the next OnEnterPage seed the same choices; a failed
      // save only warns, and the page still advances.
      WizardData.Configuration.FieldMapping.CopyFromMap(WizardData.MapSettings);

      //Save configuration cache
      try
      {
        WizardData.Configuration.Save();
      }
      catch
      {
        Dialogs.Warn(StringResources.UnableToSaveConfigCache);
      }
      return true;
    }
  }
}
