/*
 * View model for the precast barrel dialog. It holds three height lists (top, middle and bottom),
 * the chosen top and bottom heights, and a tolerance. The constructor first seeds default heights
 * in millimetres or inches, then ApplySettings replaces them with any saved lists. Add commands
 * ask for a height in a modal DistanceWindow and append it. Delete commands remove entries.
 * ToSetting turns the current lists and selections back into a settings object.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Utilities.UI.Views;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkStructureReport.PrecastBarrels.UI.ViewModels
{
  public class VmPrecastBarrels : BaseViewModel<SettingsSRPrecastBarrels>
  {
    #region Public Properties

    /// <summary>
    /// Top and bottom sizes use a single selected item each, while middle sizes are chosen by each
    /// Barrel's own IsSelected flag, so several can be picked.
    /// </summary>
    public ObservableCollection<Barrel> TopBarrelSizes { get; set; }
    public Barrel TopBarrelSize { get; set; }
    public ObservableCollection<Barrel> MiddleBarrelSizes { get; set; }
    public ObservableCollection<Barrel> BottomBarrelSizes { get; set; }
    public Barrel BottomBarrelSize { get; set; }

    /// <summary>
    /// This backs Tolerance, which is the only property here that raises a change notification
    /// through SetProperty.
    /// </summary>
    private double _tolerance;

    public double Tolerance
    {
      get => _tolerance;
      set => SetProperty(ref _tolerance, value);
    }

    #endregion

    #region Ctor

    /// <summary>
    /// The base view model is given no parent. The defaults depend on ReportConverter.IsMetric at
    /// the moment of construction.
    /// </summary>
    public VmPrecastBarrels(SettingsSRPrecastBarrels settings) : base(null)
    {
      TopBarrelSizes = new ObservableCollection<Barrel>
      {
        new Barrel(ReportConverter.IsMetric ? 300 : 12),
        new Barrel(ReportConverter.IsMetric ? 600 : 24),
        new Barrel(ReportConverter.IsMetric ? 1000 : 36)
      };
      // The first top and bottom entries are preselected, so the dialog opens with a valid choice.
      TopBarrelSize = TopBarrelSizes[0];
      MiddleBarrelSizes = new ObservableCollection<Barrel>
      {
        new Barrel(ReportConverter.IsMetric ? 100 : 3),
        new Barrel(ReportConverter.IsMetric ? 200 : 4),
        new Barrel(ReportConverter.IsMetric ? 300 : 6),
        new Barrel(ReportConverter.IsMetric ? 500 : 12),
        new Barrel(ReportConverter.IsMetric ? 600 : 24),
        new Barrel(ReportConverter.IsMetric ? 800 : 36),
        new Barrel(ReportConverter.IsMetric ? 900 : 48),
      };

      BottomBarrelSizes = new ObservableCollection<Barrel>
      {
        new Barrel(ReportConverter.IsMetric ? 300 : 12),
        new Barrel(ReportConverter.IsMetric ? 600 : 24),
        new Barrel(ReportConverter.IsMetric ? 1000 : 36)
      };
      BottomBarrelSize = BottomBarrelSizes[0];
      // The default tolerance is 0.05 in metric and 0.2 in imperial. ApplySettings does not change
      // it afterwards.
      Tolerance = ReportConverter.IsMetric ? 0.05 : 0.2;
      // Saved settings are applied last, so any lists they hold replace the defaults above. A null
      // settings object keeps the defaults.
      ApplySettings(settings);
    }

    #endregion

    #region Add Top Barrel

    private RelayCommand _addTopBarrel;
    /// <summary>
    /// The command is created lazily on first access and reused after that. The same pattern holds
    /// for every command below.
    /// </summary>
    public ICommand AddTopBarrel => _addTopBarrel ?? (_addTopBarrel = new RelayCommand(param => OnAddTopBarrel()));

    private void OnAddTopBarrel()
    {
      var vm = new VmDistance("Top Barrel Height", $"Enter top barrel height {(ReportConverter.IsMetric ? "in mm" : "in inches")}: ");
      var win = new DistanceWindow(vm);
      Application.ShowModalWindow(win);
      var result = win.DialogResult;
      // DialogResult is a nullable bool, so both false and a window closed without an answer
      // cancel the add.
      if (result != true)
      {
        return;
      }

      var newBarrel = new Barrel(vm.Distance);
      TopBarrelSizes.Add(newBarrel);
      // The new top height becomes the selected top size at once.
      TopBarrelSize = newBarrel;
    }

    #endregion

    #region Delete Top Barrel

    private RelayCommand _deleteTopBarrel;
    public ICommand DeleteTopBarrel => _deleteTopBarrel ?? (_deleteTopBarrel = new RelayCommand(param => OnDeleteTopBarrel()));

    private void OnDeleteTopBarrel()
    {
      // With no top size selected there is nothing to delete.
      if (TopBarrelSize == null)
      {
        return;
      }

      TopBarrelSizes.Remove(TopBarrelSize);
      // When other sizes remain, the selection moves to the first one.
      if (TopBarrelSizes.Any())
      {
        TopBarrelSize = TopBarrelSizes.First();
      }
    }

    #endregion

    #region Add Middle Barrel

    private RelayCommand _addMiddleBarrel;
    public ICommand AddMiddleBarrel => _addMiddleBarrel ?? (_addMiddleBarrel = new RelayCommand(param => OnAddMiddleBarrel()));

    private void OnAddMiddleBarrel()
    {
      var vm = new VmDistance("Middle Barrel Height", $"Enter middle barrel height {(ReportConverter.IsMetric ? "in mm" : "in inches")}: ");
      var win = new DistanceWindow(vm);
      Application.ShowModalWindow(win);
      var result = win.DialogResult;
      if (result != true)
      {
        return;
      }

      // A new middle height is added already ticked, so it counts as chosen without another click.
      var newBarrel = new Barrel(vm.Distance) { IsSelected = true };
      MiddleBarrelSizes.Add(newBarrel);
    }

    #endregion

    #region Delete Middle Barrel

    private RelayCommand _deleteMiddleBarrel;
    public ICommand DeleteMiddleBarrel => _deleteMiddleBarrel ?? (_deleteMiddleBarrel = new RelayCommand(param => OnDeleteMiddleBarrel()));

    private void OnDeleteMiddleBarrel()
    {
      // The selected items are copied into a list first, because removing items from the
      // collection while enumerating it would throw.
      var itemsToRemove = MiddleBarrelSizes.Where(x => x.IsSelected).ToList();
      foreach (var item in itemsToRemove)
      {
        MiddleBarrelSizes.Remove(item);
      }
    }

    #endregion

    #region Add Bottom Barrel

    private RelayCommand _addBottomBarrel;
    public ICommand AddBottomBarrel => _addBottomBarrel ?? (_addBottomBarrel = new RelayCommand(param => OnAddBottomBarrel()));

    private void OnAddBottomBarrel()
    {
      var vm = new VmDistance("Bottom Barrel Height", $"Enter bottom barrel height {(ReportConverter.IsMetric ? "in mm" : "in inches")}: ");
      var win = new DistanceWindow(vm);
      Application.ShowModalWindow(win);
      var result = win.DialogResult;
      if (result != true)
      {
        return;
      }

      var newBarrel = new Barrel(vm.Distance);
      BottomBarrelSizes.Add(newBarrel);
      BottomBarrelSize = newBarrel;
    }

    #endregion

    #region Delete Bottom Barrel

    private RelayCommand _deleteBottomBarrel;
    public ICommand DeleteBottomBarrel => _deleteBottomBarrel ?? (_deleteBottomBarrel = new RelayCommand(param => OnDeleteBottomBarrel()));

    private void OnDeleteBottomBarrel()
    {
      if (BottomBarrelSize == null)
      {
        return;
      }

      BottomBarrelSizes.Remove(BottomBarrelSize);
      if (BottomBarrelSizes.Any())
      {
        BottomBarrelSize = BottomBarrelSizes.First();
      }
    }

    #endregion

    /// <summary>
    /// The tolerance is not part of this settings object. A null top or bottom selection is saved
    /// as null.
    /// </summary>
    public override SettingsSRPrecastBarrels ToSetting()
    {
      return new SettingsSRPrecastBarrels
      {
        TopBarrelSize = TopBarrelSize?.ToSetting(),
        TopBarrelSizes = TopBarrelSizes.Select(x => x.ToSetting()).ToArray(),
        MiddleBarrelSizes = MiddleBarrelSizes.Select(x => x.ToSetting()).ToArray(),
        BottomBarrelSizes = BottomBarrelSizes.Select(x => x.ToSetting()).ToArray(),
        BottomBarrelSize = BottomBarrelSize?.ToSetting(),
      };
    }

    public override void ApplySettings(SettingsSRPrecastBarrels setting)
    {
      if (setting == null)
      {
        return;
      }

      // Each saved list fully replaces its collection, so an empty saved list leaves that
      // collection empty.
      TopBarrelSizes.Clear();
      foreach (var barrel in setting.TopBarrelSizes)
      {
        TopBarrelSizes.Add(new Barrel(barrel));
      }

      // The selection is matched by height, not by reference. For example, a saved height of 24 in
      // the list [12, 24, 36] selects 24. A saved height of 30 falls back to 12, and an empty list
      // leaves the selection null.
      TopBarrelSize = setting.TopBarrelSize == null
        ? TopBarrelSizes.FirstOrDefault()
        : TopBarrelSizes.FirstOrDefault(r => r.Height == setting.TopBarrelSize.Height) ?? TopBarrelSizes.FirstOrDefault();

      MiddleBarrelSizes.Clear();
      foreach (var barrel in setting.MiddleBarrelSizes)
      {
        MiddleBarrelSizes.Add(new Barrel(barrel));
      }

      BottomBarrelSizes.Clear();
      foreach (var barrel in setting.BottomBarrelSizes)
      {
        BottomBarrelSizes.Add(new Barrel(barrel));
      }

      // The bottom selection follows the same height-matching rule as the top one.
      BottomBarrelSize = setting.BottomBarrelSize == null
        ? BottomBarrelSizes.FirstOrDefault()
        : BottomBarrelSizes.FirstOrDefault(r => r.Height == setting.BottomBarrelSize.Height) ?? BottomBarrelSizes.FirstOrDefault();
    }
  }
}
