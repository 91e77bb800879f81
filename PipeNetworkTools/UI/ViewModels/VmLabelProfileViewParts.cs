/*
 * A view model for a dialog that edits pipe and structure label standards and stores them as XML
 * files in one settings folder. The constructors set the window defaults, take the settings and
 * folder path, and load standards from the selected file. They then build filtered, sorted views
 * over the shared style lists in VmItemSources. Loading splits a deserialized LabelStandards file
 * by LabelType into the pipe and structure collections and drops entries whose style is not in
 * those lists. Saving merges both collections back into one file. The six filter text properties
 * refresh their view on every change.
 */
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels
{


	#region --- PNPT LabelProfileViewParts ------------------------------------------------------------------------------
	public class VmLabelProfileViewParts : VmPNPTContainerBase
	{
		#region --- Variables ---

		/// <summary>
		/// Folder holding the standards XML files; every file name used for loading, saving and
		/// deleting is combined with this path.
		/// </summary>
		private string _LabelPviewPartsPath = "";
		private FlexAppData _appData;
		private SettingsCollection _settingsCollection;
		/// <summary>
		/// Comes from the settings collection (first constructor) or is passed in directly (second
		/// constructor); null if the lookup finds no matching settings object.
		/// </summary>
		private SettingsLabelProfileViewParts _settings;
		private string? _selectedLabelStandardsFile;
		private ObservableCollection<VmLabelProfileLabelStandard>? _pipeLabelStandards;
		private ObservableCollection<VmLabelProfileLabelStandard>? _structureLabelStandards;
		private bool _filterPrefix;
		private bool _filterSuffix;

		/// <summary>
		/// File Name
		/// </summary>
		private string _newStandardsFileName = "";

		/// <summary>
		/// Filter texts; an empty string means that part of the filter is not applied.
		/// </summary>
		private string _filterStructureStylePrefixText = string.Empty;
		private string _filterStructureStyleSuffixText = string.Empty;
		private string _filterStructureStyleContainsText = string.Empty;
		private string _filterPipeStylePrefixText = string.Empty;
		private string _filterPipeStyleSuffixText = string.Empty;
		private string _filterPipeStyleContainsText = string.Empty;

		#endregion

		#region --- Properties ---
		public string LabelPviewPartsPath
		{
			get
			{
				return _LabelPviewPartsPath;
			}
			set
			{
				_LabelPviewPartsPath = value;
				OnPropertyChanged("LabelPviewPartsPath");
			}
		}

		/// <summary>
		/// Needs FilteredStructureList, which only the two parameterized constructors assign; the
		/// refresh re-runs FilterStructureStyleList over every style item.
		/// </summary>
		public string FilterStructureStylePrefixText
		{
			get
			{
				return _filterStructureStylePrefixText;
			}
			set
			{
				_filterStructureStylePrefixText = value;
				OnPropertyChanged(nameof(FilterStructureStylePrefixText));
				FilteredStructureList.Refresh();
			}
		}
		public string FilterStructureStyleSuffixText
		{
			get
			{
				return _filterStructureStyleSuffixText;
			}
			set
			{
				_filterStructureStyleSuffixText = value;
				OnPropertyChanged(nameof(FilterStructureStyleSuffixText));
				FilteredStructureList.Refresh();
			}
		}
		public string FilterStructureStyleContainsText
		{
			get
			{
				return _filterStructureStyleContainsText;
			}
			set
			{
				_filterStructureStyleContainsText = value;
				OnPropertyChanged(nameof(FilterStructureStyleContainsText));
				FilteredStructureList.Refresh();
			}
		}

		/// <summary>
		/// Pipe counterpart of the structure filter texts; refreshes FilteredPipeStyleList, which
		/// re-runs FilterPipeStyleList.
		/// </summary>
		public string FilterPipeStylePrefixText
		{
			get
			{
				return _filterPipeStylePrefixText;
			}
			set
			{
				_filterPipeStylePrefixText = value;
				OnPropertyChanged(nameof(FilterPipeStylePrefixText));
				FilteredPipeStyleList.Refresh();
			}
		}
		public string FilterPipeStyleSuffixText
		{
			get
			{
				return _filterPipeStyleSuffixText;
			}
			set
			{
				_filterPipeStyleSuffixText = value;
				OnPropertyChanged(nameof(FilterPipeStyleSuffixText));
				FilteredPipeStyleList.Refresh();
			}
		}
		public string FilterPipeStyleContainsText
		{
			get
			{
				return _filterPipeStyleContainsText;
			}
			set
			{
				_filterPipeStyleContainsText = value;
				OnPropertyChanged(nameof(FilterPipeStyleContainsText));
				FilteredPipeStyleList.Refresh();
			}
		}

		/// <summary>
		/// Rebuilt on every read, so callers see folder changes only after
		/// TriggerChanged("LabelStandardsFiles"). It holds names only, without paths, of the
		/// top-level *.xml files. An empty path passes the null check, but CreateDirectory("")
		/// throws, so the catch returns an empty list.
		/// </summary>
		public ObservableCollection<string> LabelStandardsFiles
		{
			get
			{
				ObservableCollection<string> LabelStandardsFileNames = new ObservableCollection<string>();

				// No path, no list
				if (LabelPviewPartsPath == null) return LabelStandardsFileNames;

				// Create the directory if it doesn't exist
				if (!Directory.Exists(LabelPviewPartsPath))
				{
					try
					{
						Directory.CreateDirectory(LabelPviewPartsPath);
					}
					catch (Exception)
					{
						return LabelStandardsFileNames;
					}
				}

				// Get the *.xml files from the current drawing settings folder (project/template)
				DirectoryInfo dInfo = new DirectoryInfo(LabelPviewPartsPath);
				foreach (FileInfo addFile in dInfo.GetFiles("*.xml"))
				{
					LabelStandardsFileNames.Add(addFile.Name);
				}

				return LabelStandardsFileNames;
			}
		}
		/// <summary>
		/// Setting this loads the file at once; setting null replaces both standards collections
		/// with empty ones.
		/// </summary>
		public string? SelectedLabelStandardsFile
		{
			get { return _selectedLabelStandardsFile; }
			set
			{
				_selectedLabelStandardsFile = value;
				OnPropertyChanged("SelectedLabelStandardsFile");
				LoadLabelStandards();
			}
		}
		/// <summary>
		/// Created on first read so bindings and loops never see null; the setter swaps in a whole
		/// new collection and notifies.
		/// </summary>
		public ObservableCollection<VmLabelProfileLabelStandard> PipeLabelStandards
		{
			get
			{
				_pipeLabelStandards ??= new ObservableCollection<VmLabelProfileLabelStandard>();
				return _pipeLabelStandards;
			}
			set
			{
				_pipeLabelStandards = value;
				OnPropertyChanged("PipeLabelStandards");
			}
		}
		public ObservableCollection<VmLabelProfileLabelStandard> StructureLabelStandards
		{
			get
			{
				_structureLabelStandards ??= new ObservableCollection<VmLabelProfileLabelStandard>();
				return _structureLabelStandards;
			}
			set
			{
				_structureLabelStandards = value;
				OnPropertyChanged("StructureLabelStandards");
			}
		}
		/// <summary>
		/// Name typed for a save-as; empty means the next save offers to overwrite the selected
		/// file. Reset to "" after a successful save.
		/// </summary>
		public string NewStandardsFileName
		{
			get { return _newStandardsFileName; }
			set
			{
				_newStandardsFileName = value;
				OnPropertyChanged("NewStandardsFileName");
			}
		}

		/// <summary>
		/// Default views of the shared VmItemSources lists; WPF returns the same default view for
		/// the same collection, so filter, grouping and sort set here apply to every binding that
		/// uses that collection directly.
		/// </summary>
		public ICollectionView FilteredStructureList { get; }
		public ICollectionView FilteredPipeStyleList { get; }

		#endregion

		#region --- Constructors ---
		/// <summary>
		/// Leaves app data, settings and both filtered views unassigned.
		/// </summary>
		public VmLabelProfileViewParts()
		{

		}
		/// <summary>
		/// Order matters: _appData must be set before SetWindowDefaults reads AppName, and
		/// _settingsCollection before ReadSettings. At this point no file is selected, so
		/// LoadLabelStandards only creates empty collections. The views are built last, so the
		/// filter text setters cannot refresh a null view once construction has finished.
		/// </summary>
		public VmLabelProfileViewParts(FlexAppData appData, string RootSettingsPath, ref SettingsCollection settingsCollection)
		{
			// keep reference to settings collection
			_settingsCollection = settingsCollection;
			// app data needed in a container
			AppData = appData;

			_appData = appData;

			SetWindowDefaults();

			// Read application settings
			ReadSettings();

			// Use the drawing label style settings by default
			LabelPviewPartsPath = RootSettingsPath;

			LoadLabelStandards();

			FilteredStructureList = LoadStructureStyles();
			FilteredPipeStyleList = LoadPipeStyles();
		}
		/// <summary>
		/// Same sequence as the other constructor, except the settings object is passed in rather
		/// than looked up by type.
		/// </summary>
		public VmLabelProfileViewParts(SettingsLabelProfileViewParts lblProfViewSettings, FlexAppData appData, string RootSettingsPath, ref SettingsCollection settingsCollection)
		{
			// keep reference to settings collection
			_settingsCollection = settingsCollection;
			// app data needed in a container
			AppData = appData;

			_appData = appData;

			SetWindowDefaults();

			_settings = lblProfViewSettings;

			// Use the drawing label style settings by default
			LabelPviewPartsPath = RootSettingsPath;

			LoadLabelStandards();

			FilteredStructureList = LoadStructureStyles();
			FilteredPipeStyleList = LoadPipeStyles();
		}

		/// <summary>
		/// The command text has its "{0}" placeholder replaced by a space; the title is the app
		/// name, " | ", then that text.
		/// </summary>
		private void SetWindowDefaults()
		{
			WindowHeight = 700;
			WindowWidth = 800;
			WindowMinHeight = 550;
			WindowMinWidth = 725;
			WindowTitle = _appData.AppName + " | " + Commands.Btn_LblProfParts_Text.Replace("{0}", " ");
			CommandName = Commands.Btn_LblProfParts_Text.Replace("{0}", " ");
			CommandIconPath = PipeNetworkTools.Graphics.Commands.LabelProfileViewParts;
		}

		#endregion

		#region --- Read/Save Settings ---
		/// <summary>
		/// The "as" cast gives null when no settings of this type are registered.
		/// </summary>
		private void ReadSettings()
		{
			if (_settingsCollection != null)
				_settings = _settingsCollection.GetSettingsByType(typeof(SettingsLabelProfileViewParts)) as SettingsLabelProfileViewParts;
		}
		/// <summary>
		/// Copies the flags and only the structure prefix and suffix texts into the settings, then
		/// writes the file; needs both _settings and _settingsCollection to be non-null.
		/// </summary>
		private void SaveSettings()
		{
			_settings.FilterPrefix = _filterPrefix;
			_settings.FilterSuffix = _filterSuffix;
			_settings.FilterPrefixText = _filterStructureStylePrefixText;
			_settings.FilterSuffixText = _filterStructureStyleSuffixText;
			_settingsCollection.ReplaceSettings(_settings);

			_settingsCollection.WriteSettingsFile();
		}
		#endregion

		#region --- Methods ---
		/// <summary>
		/// A selected file that does not exist changes nothing. A file that fails to deserialize
		/// shows an error and returns, leaving the current collections as they were. Example: with
		/// 3 pipe entries (1 with an unknown style) and 2 structure entries (both unknown), 2 pipes
		/// are loaded, and the message holds the single-pipe line, a newline, then the
		/// multiple-structure line with count 2.
		/// </summary>
		private void LoadLabelStandards()
		{
			if (SelectedLabelStandardsFile != null)
			{
				if (File.Exists(Path.Combine(LabelPviewPartsPath, SelectedLabelStandardsFile)))
				{
					using StreamReader streamReader = new(Path.Combine(LabelPviewPartsPath, SelectedLabelStandardsFile));
					XmlSerializer serializer = new(typeof(LabelStandards));
					LabelStandards ls;
					try
					{
						ls = (LabelStandards)serializer.Deserialize(streamReader);
					}
					catch (InvalidOperationException ex)
					{
						UiUtility.ShowMessageBoxError(_appData.AppName,
							string.Format(ErrorMessages.ErrorProvidedLabelStandardsFileInvalid, SelectedLabelStandardsFile), ex.Message);
						return;
					}
					// Cleared in place so the bound grids keep the same collection instances.
					PipeLabelStandards.Clear();
					StructureLabelStandards.Clear();

					int notImportedPipeLabels = 0;
					int notImportedStructureLabels = 0;
					foreach (LabelStandard i in ls.LabelStandardsArray)
					{
						// Only the exact text "Pipe" counts as a pipe; any other LabelType,
						// including null, is treated as a structure.
						if (i.LabelType == "Pipe")
						{
							// check if label style is present. If not, don't import
							if (VmItemSources.PipeLabelStyles.Where((ListItem item) => item.Text == i.StyleName).Any())
							{
								PipeLabelStandards.Add((VmLabelProfileLabelStandard)i);
							}
							else
							{
								notImportedPipeLabels++;
							}
						}
						else if (VmItemSources.StructureLabelStyles.Where((ListItem item) => item.Text == i.StyleName).Any())
						{
							StructureLabelStandards.Add((VmLabelProfileLabelStandard)i);
						}
						else
						{
							notImportedStructureLabels++;
						}
					}

					if (notImportedPipeLabels > 0 || notImportedStructureLabels > 0)
					{
						string message = "";
						if (notImportedPipeLabels > 0)
						{
							message = string.Format(notImportedPipeLabels == 1
								? MessageStrings.MessagePipeLabelsNotImportedSingle
								: MessageStrings.MessagePipeLabelsNotImportedMultiple, notImportedPipeLabels);
						}
						if (notImportedStructureLabels > 0)
						{
							if (notImportedPipeLabels > 0)
							{
								message += Environment.NewLine;
							}
							message += string.Format(notImportedStructureLabels == 1
								? MessageStrings.MessageStructureLabelsNotImportedSingle
								: MessageStrings.MessageStructureLabelsNotImportedMultiple, notImportedStructureLabels);
						}

						UiUtility.ShowMessageBoxInfo(_appData.AppName, MessageStrings.MessageLabelStylesNotFoundInDrawing, message);
					}
				}
			}
			else
			{
				// Replaced rather than cleared; the setters raise the change notifications.
				PipeLabelStandards = new ObservableCollection<VmLabelProfileLabelStandard>();
				StructureLabelStandards = new ObservableCollection<VmLabelProfileLabelStandard>();
			}

			// to update Datagrid
			TriggerChanged("PipeLabelStandards");
			TriggerChanged("StructureLabelStandards");
		}

		/// <summary>
		/// Loads the structure styles from the current drawing and adds them
		/// to the combo box for structure style selection.
		/// </summary>
		private ICollectionView LoadStructureStyles()
		{
			// Filtered by FilterStructureStyleList, grouped by Text (one group per distinct name)
			// and sorted by Text ascending.
			var filteredStructureList = CollectionViewSource.GetDefaultView(VmItemSources.StructureLabelStyles);
			filteredStructureList.Filter = new Predicate<object>(FilterStructureStyleList);
			filteredStructureList.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ListItem.Text)));
			filteredStructureList.SortDescriptions.Add(new SortDescription(nameof(ListItem.Text), ListSortDirection.Ascending));

			return filteredStructureList;
		}
		/// <summary>
		/// Loads the pipe styles from the current drawing and adds them
		/// to the combo box for pipe style selection.
		/// </summary>
		private ICollectionView LoadPipeStyles()
		{
			// Same setup as the structure view, using FilterPipeStyleList.
			var filteredPipeStyleList = CollectionViewSource.GetDefaultView(VmItemSources.PipeLabelStyles);
			filteredPipeStyleList.Filter = new Predicate<object>(FilterPipeStyleList);
			filteredPipeStyleList.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ListItem.Text)));
			filteredPipeStyleList.SortDescriptions.Add(new SortDescription(nameof(ListItem.Text), ListSortDirection.Ascending));

			return filteredPipeStyleList;
		}
		/// <summary>
		/// With a new name, it validates the name, adds .xml when needed and asks before
		/// overwriting an existing file. Without one, it offers to overwrite the selected file.
		/// With neither, it does nothing. A write happens only when saveFile ends up true.
		/// </summary>
		private void SaveLabelStandards()
		{
			bool saveFile = false;
			string save_path = "";

			if (NewStandardsFileName != "")
			{
				// The null test matters here: a null name passes the != "" check above and is
				// rejected here as invalid.
				if (string.IsNullOrEmpty(NewStandardsFileName) || NewStandardsFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				{
					UiUtility.ShowMessageBoxError(_appData.AppName,
					string.Format(ErrorMessages.ErrorProvidedLabelStandardsFileInvalid, SelectedLabelStandardsFile), PromptStrings.PromptChooseAnotherName);
				}
				else
				{
					save_path = _newStandardsFileName;
					// The check is "contains", not "ends with": "Pipes" becomes "Pipes.xml", but
					// "my.xmlold" gets no extension added.
					if (!save_path.Contains(".xml"))
					{
						save_path += ".xml";
					}
					if (File.Exists(Path.Combine(LabelPviewPartsPath, save_path)))
					{
						MelmevexMessageBox.MelmevexMessageBoxResults result = UiUtility.ShowMessageBoxQuestion(_appData.AppName,
						string.Format(ErrorMessages.ErrorProvidedLabelStandardsFileExists, SelectedLabelStandardsFile), PromptStrings.PromptReinputStandardsFileName);

						if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Ok)
						{
							saveFile = true;
						}
					}
					else
					{
						saveFile = true;
					}
				}
			}
			else if (SelectedLabelStandardsFile != null)
			{
				MelmevexMessageBox.MelmevexMessageBoxResults result = UiUtility.ShowMessageBoxQuestion(_appData.AppName,
					string.Format(ErrorMessages.ErrorNoProvidedlabelStandardsFileName, SelectedLabelStandardsFile), PromptStrings.PromptReinputStandardsFileName);

				if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Ok)
				{
					saveFile = true;
					save_path = SelectedLabelStandardsFile;
				}
			}

			if (saveFile == true)
			{
				// Pipe entries go first and structure entries after them in one array; loading
				// splits them again by LabelType. The backing fields are non-null after either
				// parameterized constructor, because loading with no file assigns new collections.
				LabelStandards labelStandards = new();

				foreach (VmLabelProfileLabelStandard i in _pipeLabelStandards)
				{
					LabelStandard labelStandard = (LabelStandard)i;
					labelStandards.LabelStandardsArray.Add(labelStandard);
				}

				foreach (VmLabelProfileLabelStandard i in _structureLabelStandards)
				{
					LabelStandard labelStandard = (LabelStandard)i;
					labelStandards.LabelStandardsArray.Add(labelStandard);
				}

				using (StreamWriter streamWriter = new(Path.Combine(LabelPviewPartsPath, save_path)))
				{
					XmlSerializer serializer = new(typeof(LabelStandards));
					XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

					// Mapping the empty prefix to the empty namespace stops XmlSerializer from
					// writing the default xsi and xsd declarations on the root element.
					ns.Add(string.Empty, string.Empty);
					serializer.Serialize(streamWriter, labelStandards, ns);
				}

				// Refreshes the file list so the new file appears.
				TriggerChanged("LabelStandardsFiles");

				// Goes through the setter, so the saved file is reloaded and its styles are
				// checked again.
				SelectedLabelStandardsFile = save_path;
				NewStandardsFileName = "";
			}

		}



		/// <summary>
		/// A style already used by a standard always passes, so the filter never hides it. Prefix
		/// and suffix checks ignore case, but Contains is ordinal and case-sensitive. Example:
		/// prefix "sd" keeps "SD-Storm" and drops "Storm-SD", while contains "sd" keeps neither.
		/// With all three texts empty, or for a non-ListItem, the method returns true.
		/// </summary>
		private bool FilterStructureStyleList(object obj)
		{
			if (obj is ListItem item)
			{
				if (IsStructureStyleSelected(item.Text))
				{
					return true;
				}

				// Each of the seven non-empty combinations of the three texts has its own branch,
				// and every active text must match.
				if (!string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return item.Text.StartsWith((FilterStructureStylePrefixText), StringComparison.InvariantCultureIgnoreCase);
				}
				if (!string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return item.Text.EndsWith(FilterStructureStyleSuffixText, StringComparison.InvariantCultureIgnoreCase);
				}
				if (!string.IsNullOrEmpty(FilterStructureStyleContainsText)
					&& string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& string.IsNullOrEmpty(FilterStructureStylePrefixText))
				{
					return item.Text.Contains(FilterStructureStyleContainsText);
				}
				if (!string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return (item.Text.StartsWith(FilterStructureStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.EndsWith(FilterStructureStyleSuffixText, StringComparison.InvariantCultureIgnoreCase));
				}
				if (!string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return (item.Text.StartsWith(FilterStructureStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterStructureStyleContainsText));
				}
				if (string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return (item.Text.EndsWith(FilterStructureStyleSuffixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterStructureStyleContainsText));
				}
				if (!string.IsNullOrEmpty(FilterStructureStylePrefixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterStructureStyleContainsText))
				{
					return (item.Text.StartsWith(FilterStructureStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.EndsWith(FilterStructureStyleSuffixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterStructureStyleContainsText));
				}

			}

			return true;
		}
		/// <summary>
		/// Same rules as FilterStructureStyleList, applied to the pipe filter texts and
		/// PipeLabelStandards.
		/// </summary>
		private bool FilterPipeStyleList(object obj)
		{
			if (obj is ListItem item)
			{
				if (IsPipeStyleSelected(item.Text))
				{
					return true;
				}

				if (!string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return item.Text.StartsWith((FilterPipeStylePrefixText), StringComparison.InvariantCultureIgnoreCase);
				}
				if (!string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return item.Text.EndsWith(FilterPipeStyleSuffixText, StringComparison.InvariantCultureIgnoreCase);
				}
				if (!string.IsNullOrEmpty(FilterPipeStyleContainsText)
					&& string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& string.IsNullOrEmpty(FilterPipeStyleSuffixText))
				{
					return item.Text.Contains(FilterPipeStyleContainsText);
				}
				if (!string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return (item.Text.StartsWith(FilterPipeStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.EndsWith(FilterPipeStyleSuffixText, StringComparison.InvariantCultureIgnoreCase));
				}
				if (!string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return (item.Text.StartsWith(FilterPipeStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterPipeStyleContainsText));
				}
				if (string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return (item.Text.EndsWith(FilterPipeStyleSuffixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterPipeStyleContainsText));
				}
				if (!string.IsNullOrEmpty(FilterPipeStylePrefixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleSuffixText)
					&& !string.IsNullOrEmpty(FilterPipeStyleContainsText))
				{
					return (item.Text.StartsWith(FilterPipeStylePrefixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.EndsWith(FilterPipeStyleSuffixText, StringComparison.InvariantCultureIgnoreCase)
						&& item.Text.Contains(FilterPipeStyleContainsText));
				}

			}

			return true;
		}
		/// <summary>
		/// Linear scan with exact, case-sensitive name equality.
		/// </summary>
		private bool IsStructureStyleSelected(string styleName)
		{
			foreach (VmLabelProfileLabelStandard i in StructureLabelStandards)
			{
				if (i.StyleName == styleName)
				{
					return true;
				}
			}

			return false;
		}
		private bool IsPipeStyleSelected(string styleName)
		{
			foreach (VmLabelProfileLabelStandard i in PipeLabelStandards)
			{
				if (i.StyleName == styleName)
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Returns the next free ID, not the maximum: IDs 0, 3 and 5 give 6, and an empty list
		/// gives 0. Removed IDs are not reused unless they were the highest.
		/// </summary>
		private int GetStructureLabelIdsMax()
		{
			List<int> ids = new();
			foreach (VmLabelProfileLabelStandard i in StructureLabelStandards)
			{
				ids.Add(i.ID);
			}

			if (ids.Count > 0)
			{
				return ids.Max() + 1;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Same next-ID rule as GetStructureLabelIdsMax, over the pipe standards.
		/// </summary>
		private int GetPipeLabelIdsMax()
		{
			List<int> ids = new();
			foreach (VmLabelProfileLabelStandard i in PipeLabelStandards)
			{
				ids.Add(i.ID);
			}

			if (ids.Count > 0)
			{
				return ids.Max() + 1;
			}
			else
			{
				return 0;
			}
		}



		#endregion

		#region --- Commands ---
		/// <summary>
		/// The command parameter is the target DataGrid. The grid named "StructureLabelSettings"
		/// adds to the structure list, and any other grid adds to the pipe list. The new row takes
		/// the next ID and the first available style, and nothing is added when there are no
		/// styles.
		/// </summary>
		private ICommand? _add;
		public ICommand CommandAdd
		{
			get { return _add ?? (_add = new RelayCommand((x) =>
			{
				if (x != null)
				{
					if (((DataGrid)x).Name == "StructureLabelSettings")
					{
						if (!VmItemSources.StructureLabelStyles.Any()) return;
						VmLabelProfileLabelStandard labelStandard = new(GetStructureLabelIdsMax(), VmItemSources.StructureLabelStyles[0].ToString(), PartType.Structure);
						StructureLabelStandards.Add(labelStandard);
					}
					else
					{
						if (!VmItemSources.PipeLabelStyles.Any()) return;
						VmLabelProfileLabelStandard labelStandard = new(GetPipeLabelIdsMax(), VmItemSources.PipeLabelStyles[0].ToString(), PartType.Pipe);
						PipeLabelStandards.Add(labelStandard);
					}
				}
			})); }
		}
		/// <summary>
		/// Removes every selected row of the grid passed as the parameter, choosing the collection
		/// by grid name as CommandAdd does.
		/// </summary>
		private ICommand? _remove;
		public ICommand CommandRemove
		{
			get { return _remove ?? (_remove = new RelayCommand((x) =>
			{
				if (x != null)
				{

					DataGrid source = (DataGrid)x;
					if (source.SelectedItems.Count > 0)
					{
						// Walks from the last selected item down, so lower indices stay valid if
						// SelectedItems shrinks as rows are removed.
						for (int i = source.SelectedItems.Count; i > 0; i--)
						{
							if (source.Name == "StructureLabelSettings")
							{
								StructureLabelStandards.Remove((VmLabelProfileLabelStandard)source.SelectedItems[i - 1]);
							}
							else
							{
								PipeLabelStandards.Remove((VmLabelProfileLabelStandard)source.SelectedItems[i - 1]);
							}
						}
					}
				}
			})); }
		}
		/// <summary>
		/// Saves the label standards file, not the application settings.
		/// </summary>
		private ICommand? _saveSettings;
		public ICommand CommandSaveSettings
		{
			get
			{
				return _saveSettings ?? (_saveSettings = new RelayCommand((x) =>
				{
					SaveLabelStandards();
				}));
			}
		}
		/// <summary>
		/// Re-reads the selected file, discarding unsaved edits if the file loads.
		/// </summary>
		private ICommand? _loadSettings;
		public ICommand CommandLoadSettings
		{
			get { return _loadSettings ?? (_loadSettings = new RelayCommand((x) =>
			{
				LoadLabelStandards();
			})); }
		}
		/// <summary>
		/// Deletes the selected file and refreshes the file list; SelectedLabelStandardsFile and
		/// the loaded collections are left unchanged.
		/// </summary>
		private ICommand? _removeSettings;
		public ICommand CommandRemoveSettings
		{
			get
			{
				return _removeSettings ?? (_removeSettings = new RelayCommand((x) =>
				{
					if (SelectedLabelStandardsFile != null && File.Exists(Path.Combine(LabelPviewPartsPath, SelectedLabelStandardsFile)))
					{
						FileInfo file = new(Path.Combine(LabelPviewPartsPath, SelectedLabelStandardsFile));
						file.Delete();
						TriggerChanged("LabelStandardsFiles");
					}
				}));
			}
		}
		private ICommand? _select;
		/// <summary>
		/// Execute
		/// </summary>
		public ICommand CommandSelect
		{
			get { return _select ?? (_select = new RelayCommand((x) =>
			{
				// The parameter must be the Window; setting DialogResult works only for a window
				// shown with ShowDialog, and WPF throws otherwise.
				if (x != null)
				{
					((Window)x).DialogResult = true;
					((Window)x).Close();
				}
			})); }
		}


		#endregion


	}
	#endregion
}
