/*
 * Lets the user pick the segment, the badge type and the picture-import option, taking the lists
 * from the OnGuardManager that the login page publishes into the shared MigrationWizardData. When
 * there are no real segments, the list is replaced by a single placeholder with ID -1, which turns
 * segmentation off. Choosing a segment refilters the badge types to that segment plus the
 * unsegmented ones. Entering the page restores the saved choices from the Configuration, and
 * moving forward copies them back into the Configuration and the manager and saves. MapSettings is
 * rebuilt on entry only when OGConfig has changed since the last build.
 */
namespace OnGuardMigrationWizard.ViewModel
{
    using CommonWizard.ViewModel;
    using OnGuardMigrationWizard.Model;
    using OnGuardMigrationWizard.Resources;
    using OnGuardUtilities.API;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// VM that handles the Badge Type and description, Segment and imported cardholder settings.
    /// </summary>
    public class SettingsPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// ID that marks "no segment". It is used for the placeholder, for unsegmented badge types,
        /// and as the forced selection when segmentation is off.
        /// </summary>
        private const int _defaultSegmentID = -1;

        /// <summary>
        /// Returned by Segments whenever the real list is empty, so Segments[0] can be read safely.
        /// </summary>
        private static readonly List<OnGuardManager.NamedItem> _disabledSegments = new List<OnGuardManager.NamedItem>() { new OnGuardManager.NamedItem(_defaultSegmentID, "Segmentation Disabled") };

        private MigrationWizardData _wizardData;

        /// <summary>
        /// Starts true so that MapSettings is built on the first entry. It is set again whenever
        /// WizardData raises a change for OGConfig.
        /// </summary>
        private bool _hasPanelConfigChanged;

        private List<OnGuardManager.NamedItem> _segments;
        private int _selectedSegment;

        /// <summary>
        /// Unfiltered badge types; BadgeTypes holds the subset for the selected segment.
        /// </summary>
        private List<OnGuardManager.ListItem> _allBadgeTypes = new List<OnGuardManager.ListItem>();

        private List<OnGuardManager.ListItem> _badgeTypes;
        private int _selectedBadgeType;

        private bool _importPictures;

        /// <summary>
        /// Initializes a new instance of the SettingsPageViewModel class.
        /// </summary>
        public SettingsPageViewModel(MigrationWizardData wizardData)
        {
            this._wizardData = wizardData;
            this.Segments = new List<OnGuardManager.NamedItem>();
            // BadgeTypes starts as an empty list so that IsSelectedBadgeTypeNotValid can search it
            // before the page is entered.
            this.BadgeTypes = new List<OnGuardManager.ListItem>();
            this.PageName = OnGuardMigrationWizard.Resources.StringResources.SettingsPageTitle;

            this._hasPanelConfigChanged = true;
            wizardData.PropertyChanged += this.WizardDataPropertyChanged;
        }

        public void WizardDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("OGConfig"))
            {
                this._hasPanelConfigChanged = true;
            }
        }

        public List<OnGuardManager.NamedItem> Segments
        {
            get
            {
                return this._segments.Count > 0 ? this._segments : _disabledSegments;
            }

            set
            {
                this._segments = value;
                this.RaisePropertyChanged(() => this.Segments);
                this.RaisePropertyChanged(() => this.HasSegmentation);
                this.RaisePropertyChanged(() => this.IsSelectedSegmentNotValid);
            }
        }

        /// <summary>
        /// Indicates if the OnGuard version supports segmentation
        /// </summary>
        public bool HasSegmentation
        {
            get
            {
                // False only for the placeholder list, meaning exactly one item with ID -1.
                return this.Segments.Count != 1 || this.Segments[0].ID != _defaultSegmentID;
            }
        }

        public int SelectedSegment
        {
            get
            {
                return this._selectedSegment;
            }

            set
            {
                // With segmentation off, any value is replaced by -1 and every badge type is kept.
                // For example, with badge types in segments -1, 3 and 5, choosing segment 3 keeps
                // the types in -1 and 3.
                this._selectedSegment = this.HasSegmentation ? value : _defaultSegmentID;
                this.RaisePropertyChanged(() => this.SelectedSegment);
                this.RaisePropertyChanged(() => this.IsSelectedSegmentNotValid);
                this.BadgeTypes = this.HasSegmentation ? this._allBadgeTypes.FindAll(x => x.Segment.ID.Equals(_defaultSegmentID) || x.Segment.ID == this._selectedSegment) : this._allBadgeTypes;
            }
        }

        public bool IsSelectedSegmentNotValid
        {
            get
            {
                return this.Segments.Find(x => x.ID == this.SelectedSegment) == null;
            }
        }

        public List<OnGuardManager.ListItem> BadgeTypes
        {
            get
            {
                return this._badgeTypes;
            }

            set
            {
                this._badgeTypes = value;
                this.RaisePropertyChanged(() => this.BadgeTypes);
                this.RaisePropertyChanged(() => this.IsSelectedBadgeTypeNotValid);
            }
        }

        public int SelectedBadgeType
        {
            get
            {
                return this._selectedBadgeType;
            }

            set
            {
                this._selectedBadgeType = value;
                this.RaisePropertyChanged(() => this.SelectedBadgeType);
                this.RaisePropertyChanged(() => this.IsSelectedBadgeTypeNotValid);
            }
        }

        public bool IsSelectedBadgeTypeNotValid
        {
            get
            {
                return this.BadgeTypes.Find(x => x.ID == this.SelectedBadgeType) == null;
            }
        }

        public bool ImportPictures
        {
            get
            {
                return this._importPictures;
            }

            set
            {
                this._importPictures = value;
                this.RaisePropertyChanged(() => this.ImportPictures);
            }
        }

        public override void OnEnterPage()
        {

            if (this._wizardData.OnGuardManager != null)
            {
                //Filter all hidden and empty segments
                this.Segments = this._wizardData.OnGuardManager.Segments.FindAll(x => !x.ID.Equals(_defaultSegmentID));
                //Filter all hidden and empty badge types
                this._allBadgeTypes = this._wizardData.OnGuardManager.BadgeTypes.FindAll(x => !x.Name.Equals(""));
                // _allBadgeTypes must be filled before this assignment, because the
                // SelectedSegment setter filters BadgeTypes from it. Segments[0] is the
                // placeholder when the manager has no real segments.
                this.SelectedSegment = this.Segments[0].ID;
            }

            if (this._wizardData.Configuration != null)
            {
                // Saved choices override the defaults just set. A null saved segment falls back to
                // the first segment, and a null ImportPictures falls back to true.
                this.SelectedSegment = this._wizardData.Configuration.SegmentID ?? this.Segments[0].ID;
                // With no badge type to offer, none is selected and the choice is flagged invalid.
                this.SelectedBadgeType = this._wizardData.Configuration.BadgeTypeID ?? this.BadgeTypes.Select(x => x.ID).FirstOrDefault();
                this.ImportPictures = this._wizardData.Configuration.ImportPictures ?? true;
            }

            if (this._hasPanelConfigChanged)
            {
                // MapSettings is rebuilt only when the panel configuration has changed, so
                // entering the page again keeps the mappings built from the same configuration.
                this._wizardData.MapSettings = new Model.MapSettings(this._wizardData.OnGuardManager, this._wizardData.OGConfig);
                this._hasPanelConfigChanged = false;
            }
        }

        public override void OnExit()
        {
            // Saves the Configuration as it stands; the page's choices reach it only through
            // OnNavigateNext. This needs Configuration to have been set by the login page.
            this._wizardData.Configuration.Save();
        }

        public override bool CanNavigateNext
        {
            get
            {
                // Both the segment and the badge type must exist in the current lists. A stale
                // saved ID or an empty badge type list blocks Next.
                return !this.IsSelectedSegmentNotValid && !this.IsSelectedBadgeTypeNotValid;
            }
        }

        public override bool OnNavigateNext()
        {
            // The private fields are copied into both the Configuration and the OnGuardManager.
            this._wizardData.Configuration.SegmentID = this._selectedSegment;
            this._wizardData.Configuration.BadgeTypeID = this._selectedBadgeType;
            this._wizardData.Configuration.ImportPictures = this._importPictures;
            this._wizardData.OnGuardManager.SelectedSegment = this._selectedSegment;
            this._wizardData.OnGuardManager.SelectedBadgeType = this._selectedBadgeType;
            // A failed save only shows a warning; navigation still goes ahead.
            try
            {
                this._wizardData.Configuration.Save();
            }
            catch
            {
                Dialogs.Warn(global::OnGuardMigrationWizard.Resources.StringResources.UnableToSaveConfigCache);
            }

            return true;
        }
    }
}
