/*
 * Holds the pipe runs found in a drawing as an editable tree and keeps their elevations and slopes
 * consistent while they are edited. VmPipeRuns owns the top-level PipeRunDisplay list and pushes
 * slope mode, slope form and the structure elevation jump down to the runs. Each PipeRunDisplay
 * holds its parts, which are pipe and structure entries, and its child branch runs. Its setters
 * recalculate the dependent value: the high elevation from the low elevation and slope when
 * SlopeMode is true, or the slope from both elevations when it is false. They then move each child
 * run's start elevation to where the branch leaves the parent. Results are rounded through
 * Formatting using the run's Precision and LeadingZeros, then parsed back to double.
 */
using PipeNetworkTools.Graphics;
using RaldaTia.Modules;
using Settings.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;


using FlexLicense;
using SlopeModeEnum = Settings.Enums.SlopeMode;

namespace PipeNetworkTools.UI.ViewModels
{
  public class VmPipeRuns : VmPNPTContainerBase, INotifyPropertyChanged
  {
    #region Variables
    private FlexAppData _appData = null;
    private List<PipeRunDisplay> _pipeRunObjectIds = null;
    /// <summary>
    /// Nullable for binding. UpdateSlopeMode treats null like false.
    /// </summary>
    private bool? _slopeMode = null;
    private SlopeMode _slopeForm = SlopeModeEnum.Percent;
    private double _structureElevJump = 0d;
    private string _setLowElevationHeaderText = null;
    private string _setHighElevationHeaderText = null;
    private string _setSlopeHeaderText = null;
    #endregion
    #region Public Variables
    #region Value Variables
    public List<PipeRunDisplay> PipeRunObjectIds
    {
      get { return _pipeRunObjectIds; }
      set { _pipeRunObjectIds = value; OnPropertyChanged(); }
    }
    public bool? SlopeMode
    {
      get { return _slopeMode; }
      // The new mode is pushed into every run and branch before the change is raised.
      set { _slopeMode = value; UpdateSlopeMode(); OnPropertyChanged(); }
    }
    public SlopeMode SlopeForm
    {
      get { return _slopeForm; }
      set
      {
        _slopeForm = value;
        // Each run passes the form on to its own child runs through its SlopeForm setter, so the
        // whole tree follows. The list must exist before this setter runs.
        foreach (PipeRunDisplay curItem in this.PipeRunObjectIds)
        {
          curItem.SlopeForm = this.SlopeForm;
        }
        OnPropertyChanged();
      }
    }
    public double StructureElevJump
    {
      get { return _structureElevJump; }
      set { _structureElevJump = value; UpdateStructureElevationJumpValues(); OnPropertyChanged(); }
    }
    public string SetLowElevationHeaderText
    {
      get { return _setLowElevationHeaderText; }
      set { _setLowElevationHeaderText = value; OnPropertyChanged(); }
    }
    public string SetHighElevationHeaderText
    {
      get { return _setHighElevationHeaderText; }
      set { _setHighElevationHeaderText = value; OnPropertyChanged(); }
    }
    public string SetSlopeHeaderText
    {
      get { return _setSlopeHeaderText; }
      set { _setSlopeHeaderText = value; OnPropertyChanged(); }
    }
    #endregion

    #endregion
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    #region Methods
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public void TriggerChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public VmPipeRuns()
    {
      // The list is created before SlopeMode and SlopeForm are set, because their setters walk it.
      this.PipeRunObjectIds = new List<PipeRunDisplay>();
      this.SlopeMode = true;
      this.StructureElevJump = 0d;
      this.SlopeForm = SlopeModeEnum.Percent;
      this.SetDefaultValues();
    }
    /// <summary>
    /// Custom Contructor
    /// </summary>
    /// <param name="appData"></param>
    /// <param name="slopeForm"></param>
    public VmPipeRuns(FlexAppData appData, SlopeMode slopeForm)
    {
      // The base default constructor has already set AppData from the global value. The appData
      // argument goes only into this class's own field.
      this._appData = appData;
      this.PipeRunObjectIds = new List<PipeRunDisplay>();
      this.SlopeMode = true;
      this.StructureElevJump = 0d;
      this.SlopeForm = slopeForm;
      this.SetDefaultValues();
    }
    /// <summary>
    /// Custome Constructor
    /// </summary>
    /// <param name="pipeRunsObjectIds"></param>
    /// <param name="appData"></param>
    /// <param name="slopeForm"></param>
    public VmPipeRuns(List<PipeRunDisplay> pipeRunsObjectIds, FlexAppData appData, SlopeMode slopeForm, string dgSlopeHeaderText, string dgHighElevHeaderText, string dgLowElevHeaderText)
    {
      this._appData = appData;
      // The runs must be in place before the setters below, which push values into them.
      this.PipeRunObjectIds = pipeRunsObjectIds;
      this.SetSlopeHeaderText = dgSlopeHeaderText;
      this.SetLowElevationHeaderText = dgLowElevHeaderText;
      this.SetHighElevationHeaderText = dgHighElevHeaderText;
      this.SlopeMode = true;
      // SlopeMode was set true on every run just before, so pushing a jump of 0 makes each run
      // recalculate its high elevation from its low elevation and slope.
      this.StructureElevJump = 0d;
      this.SlopeForm = slopeForm;
      foreach (PipeRunDisplay pipeRun in pipeRunsObjectIds)
      {
        pipeRun.SlopeForm = slopeForm;
      }
      this.SetDefaultValues();
    }
    #endregion
    #region Private                
    /// <summary>
    /// Called last in each constructor. It fixes the window at a minimum of 750 by 600 and sets the
    /// title.
    /// </summary>
    private void SetDefaultValues()
    {
      this.WindowWidth = 750;
      this.WindowHeight = 600;
      this.WindowMinHeight = 600;
      this.WindowMinWidth = 750;
      this.CommandName = "Found Pipe Runs";
      WindowTitle = "Found Pipe Runs";
    }
    /// <summary>
    /// The top-level runs and every level of their branch runs are updated.
    /// </summary>
    private void UpdateSlopeMode()
    {
      bool slopeMode = false;

      if (this.SlopeMode == true)
      {
        slopeMode = true;
      }
      else
      {
        slopeMode = false;
      }

      foreach (PipeRunDisplay pipeRun in this.PipeRunObjectIds)
      {
        pipeRun.SlopeMode = slopeMode;

        foreach (PipeRunDisplay childRun in pipeRun.ChildRuns)
        {
          SetSlopeModeOnBranches(childRun, slopeMode);
        }
      }
    }
    /// <summary>
    /// The recursion ends at runs whose ChildRuns list is empty.
    /// </summary>
    private void SetSlopeModeOnBranches(PipeRunDisplay run, bool slopeMode)
    {
      run.SlopeMode = slopeMode;
      foreach (PipeRunDisplay childRun in run.ChildRuns)
      {
        SetSlopeModeOnBranches(childRun, slopeMode);
      }
    }
    /// <summary>
    /// Only two levels are walked here, but each run's StructureElevJump
    /// setter also forwards the value to its own branches.
    /// </summary>
    private void UpdateStructureElevationJumpValues()
    {
      foreach (PipeRunDisplay pipeRun in this.PipeRunObjectIds)
      {
        pipeRun.StructureElevJump = this.StructureElevJump;

        foreach (PipeRunDisplay childRun in pipeRun.ChildRuns)
        {
          childRun.StructureElevJump = this.StructureElevJump;
        }
      }
    }
    #endregion
    #endregion
  }
  /// <summary>
  /// One run of connected parts, holding original and applied elevations and slope. Its child runs
  /// are branches that leave it at one of its structures.
  /// </summary>
  public class PipeRunDisplay : MELMEVEX_AppCoreResources.Core.ListItem, INotifyPropertyChanged
  {
    #region Variables
    /// <summary>
    /// Precision and LeadingZeros are passed to Formatting.CorrectPrecision and
    /// Formatting.LeadingDigits whenever a calculated elevation or slope is rounded and parsed
    /// back.
    /// </summary>
    private int _precision;
    private int _leadingZeros;
    private Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _objectIdCollection = null;
    private List<PipeRunDisplay> _childRuns = null;
    private List<PartInfoDisplay> _parts = null;
    /// <summary>
    /// A child run keeps its start structure in the structure jump count (see
    /// CalcElevationAdjustmentForStructureJumps).
    /// </summary>
    private bool _isAChildRun = false;
    private SlopeMode _slopeForm = SlopeModeEnum.Percent;
    /// <summary>
    /// When true, the slope is fixed and the high elevation follows it. When false, both elevations
    /// are fixed and the slope follows them. The field starts false until a constructor sets it
    /// true.
    /// </summary>
    private bool _slopeMode = false;
    private int _number = 0;
    private int _numberOfStructures = 0;
    private double _length = 0.0;
    /// <summary>
    /// The Orig values keep what was read in. The Apply values are the edited ones that the setters
    /// recalculate.
    /// </summary>
    private double _origLowElev = 0.0;
    private double _applyLowElev = 0.0;
    private double _origHighElev = 0.0;
    private double _applyHighElev = 0.0;
    private double _origSlope = 0.0;
    private double _applySlope = 0.0;
    private double _structureElevJump = 0.0;
    private string _startPartName = null;
    private string _endPartName = null;
    private bool _isStartPartStructure = false;
    private bool _isEndPartStructure = false;
    private bool _displayChildRuns = false;
    private bool _isExpanded = false;
    #endregion
    #region Public Variables
    #region Value Variables
    public int Precision
    {
      get { return _precision; }
      set { _precision = value; OnPropertyChanged(); }
    }
    public int LeadingZeros
    {
      get { return _leadingZeros; }
      set { _leadingZeros = value; OnPropertyChanged(); }
    }
    public Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ObjectIdCollection
    {
      get { return _objectIdCollection; }
      set { _objectIdCollection = value; OnPropertyChanged(); }
    }
    public List<PipeRunDisplay> ChildRuns
    {
      get { return _childRuns; }

      set
      {
        _childRuns = value;
        // A non-empty list turns DisplayChildRuns on, and an empty list leaves it as it was.
        if (_childRuns.Count > 0)
        {
          this.DisplayChildRuns = true;
        }
        OnPropertyChanged();
      }
    }
    public List<PartInfoDisplay> Parts
    {
      get { return _parts; }
      set { _parts = value; OnPropertyChanged(); }
    }
    public bool IsAChildRun
    {
      get { return _isAChildRun; }
      set { _isAChildRun = value; OnPropertyChanged(); }
    }
    public SlopeMode SlopeForm
    {
      get { return _slopeForm; }
      set
      {
        _slopeForm = value;
        // ChildRuns must already be assigned, which is why both constructors set it before
        // SlopeForm.
        foreach (PipeRunDisplay curItem in this.ChildRuns)
        {
          curItem.SlopeForm = this.SlopeForm;
        }
        OnPropertyChanged();
      }
    }
    public bool SlopeMode
    {
      get { return _slopeMode; }
      set { _slopeMode = value; OnPropertyChanged(); }
    }
    public int Number
    {
      get { return _number; }
      set { _number = value; OnPropertyChanged(); }
    }
    public int NumberOfStructures
    {
      get { return _numberOfStructures; }
      set { _numberOfStructures = value; OnPropertyChanged(); }
    }
    public double Length
    {
      get { return _length; }
      set { _length = value; OnPropertyChanged(); }
    }
    public double OrigLowElev
    {
      get { return _origLowElev; }
      set { _origLowElev = value; OnPropertyChanged(); }
    }
    public double ApplyLowElev
    {
      get { return _applyLowElev; }
      set
      {
        _applyLowElev = value;
        // With a fixed slope the high end moves with the low end; otherwise the slope is
        // recalculated from both ends. The child branch starts move in either case.
        if (this.SlopeMode == true)
        {
          UpdateHighElev();
        }
        else
        {
          UpdateParentSlope();
        }
        UpdateChildrenBranchesStartElev();
        OnPropertyChanged();
      }
    }
    public double OrigHighElev
    {
      get { return _origHighElev; }
      set { _origHighElev = value; OnPropertyChanged(); }
    }
    public double ApplyHighElev
    {
      get { return _applyHighElev; }
      set
      {
        _applyHighElev = value;

        // In slope mode this value is the output of UpdateHighElev, so nothing more is
        // recalculated, and UpdateHighElev does not loop back here.
        if (this.SlopeMode == false)
        {
          UpdateParentSlope();
          UpdateChildrenBranchesStartElev();
        }

        OnPropertyChanged();
      }
    }
    public double OrigSlope
    {
      get { return _origSlope; }
      set { _origSlope = value; OnPropertyChanged(); }
    }
    public double ApplySlope
    {
      get { return _applySlope; }
      set
      {
        _applySlope = value;

        // Only items whose exact type is PipeInfoDisplay get the new slope. In Decimal form it is
        // divided by 100, so 2 becomes 0.02. Any form other than Percent or Decimal leaves the
        // pipe slopes unchanged.
        foreach (PartInfoDisplay part in this.Parts)
        {
          if (part.GetType() == typeof(PipeInfoDisplay))
          {
            PipeInfoDisplay tPart = (PipeInfoDisplay)part;

            switch (this.SlopeForm)
            {
              case SlopeModeEnum.Percent:
                tPart.Slope = _applySlope;
                break;
              case SlopeModeEnum.Decimal:
                tPart.Slope = _applySlope / 100;
                break;
            }
          }
        }

        // With SlopeMode false this setter is reached from UpdateParentSlope and stops here, so
        // the elevations that produced the slope are not changed back. In slope mode the children
        // take the same slope first, then the high end and the branch starts are recalculated.
        if (this.SlopeMode == true)
        {
          UpdateChildrenBranchesApplySlope();
          UpdateHighElev();
          UpdateChildrenBranchesStartElev();

        }
        OnPropertyChanged();
      }
    }
    public double StructureElevJump
    {
      get { return _structureElevJump; }
      set
      {
        _structureElevJump = value;

        // The children get the jump before UpdateChildrenBranchesStartElev runs below, because
        // that sum adds each child's own jump for every pipe.
        foreach (PipeRunDisplay childRun in this.ChildRuns)
        {
          childRun.StructureElevJump = this.StructureElevJump;
        }

        if (this.SlopeMode == true)
        {
          UpdateHighElev();
        }
        else
        {
          UpdateParentSlope();
        }
        UpdateChildrenBranchesStartElev();
        OnPropertyChanged();
      }
    }
    public string StartPartName
    {
      get { return _startPartName; }
      set { _startPartName = value; OnPropertyChanged(); }
    }
    public string EndPartName
    {
      get { return _endPartName; }
      set { _endPartName = value; OnPropertyChanged(); }
    }
    public bool IsStartPartStructure
    {
      get { return _isStartPartStructure; }
      set { _isStartPartStructure = value; OnPropertyChanged(); }
    }
    public bool IsEndPartStructure
    {
      get { return _isEndPartStructure; }
      set { _isEndPartStructure = value; OnPropertyChanged(); }
    }
    public bool DisplayChildRuns
    {
      get { return _displayChildRuns; }
      set { _displayChildRuns = value; OnPropertyChanged(); }
    }
    public bool IsExpanded
    {
      get { return _isExpanded; }
      set { _isExpanded = value; OnPropertyChanged(); }
    }
    #endregion

    #endregion
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    #region Methods
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public void TriggerChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public PipeRunDisplay()
    {
      this.ObjectIdCollection = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
      this.ChildRuns = new List<PipeRunDisplay>();
      this.Parts = new List<PartInfoDisplay>();
      this.DisplayChildRuns = false;
      this.IsAChildRun = false;
      this.SlopeForm = SlopeModeEnum.Percent;
      this.SlopeMode = true;
    }
    /// <summary>
    /// Custome Constructor
    /// </summary>
    /// <param name="isAChildRun"></param>
    /// <param name="slopeForm"></param>
    /// <param name="objectIdCollection"></param>
    /// <param name="parts"></param>
    /// <param name="number"></param>
    /// <param name="length"></param>
    /// <param name="origSlope"></param>
    /// <param name="origLowElev"></param>
    /// <param name="origHighElev"></param>
    /// <param name="startPartName"></param>
    /// <param name="endPartName"></param>
    public PipeRunDisplay(bool isAChildRun, SlopeMode slopeForm, int precision, int leadingZeros, Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection objectIdCollection, List<PartInfoDisplay> parts, int number, double length, double origSlope, double origLowElev, double origHighElev, string startPartName, string endPartName, int numberOfStructures, bool isStartPartStructure, bool isEndPartStructure)
    {
      // ChildRuns, Parts, Precision and Length are set before any Apply value, because those
      // setters walk both lists and round and divide with these values. Until SlopeMode is set
      // true at the end, each Apply and jump assignment takes the slope-from-elevations path. The
      // StructureElevJump assignment therefore recalculates ApplySlope from the two elevations
      // while the slope form is still at its Percent default.
      this.ObjectIdCollection = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
      this.ChildRuns = new List<PipeRunDisplay>();
      this.Precision = precision;
      this.LeadingZeros = leadingZeros;
      this.Parts = parts;
      this.ObjectIdCollection = objectIdCollection;
      this.Length = length;
      this.OrigLowElev = origLowElev;
      this.ApplyLowElev = origLowElev;
      this.OrigHighElev = origHighElev;
      this.ApplyHighElev = origHighElev;
      this.Number = number;
      this.OrigSlope = origSlope;
      this.ApplySlope = origSlope;
      this.StartPartName = startPartName;
      this.EndPartName = endPartName;
      this.DisplayChildRuns = false;
      this.StructureElevJump = 0d;
      this.NumberOfStructures = numberOfStructures;
      this.IsEndPartStructure = isEndPartStructure;
      this.IsStartPartStructure = isStartPartStructure;
      this.IsAChildRun = isAChildRun;
      this.SlopeForm = slopeForm;
      this.SlopeMode = true;
    }
    #endregion
    #region Private
    private void UpdateParentSlope()
    {
      // Slope from both ends minus the structure drops. With high 101.5, low 100, drops 0.5 and
      // Length 50, |1.5 − 0.5| / 50 = 0.02, stored as 0.02 in Percent form and as 2 in Decimal
      // form. Every caller runs with SlopeMode false, so assigning ApplySlope updates the pipes
      // without recursing.
      double calculatedSlope = (Math.Abs((this.ApplyHighElev - this.ApplyLowElev) - CalcElevationAdjustmentForStructureJumps()) / this.Length);

      switch (this.SlopeForm)
      {
        case SlopeModeEnum.Percent:
          this.ApplySlope = (double.Parse(Formatting.LeadingDigits(Formatting.CorrectPrecision(calculatedSlope, this.Precision), this.LeadingZeros)));
          break;
        case SlopeModeEnum.Decimal:
          this.ApplySlope = (double.Parse(Formatting.LeadingDigits(Formatting.CorrectPrecision(calculatedSlope * 100, this.Precision), this.LeadingZeros)));
          break;
      }
    }
    private void UpdateHighElev()
    {
      double slope = 0.0;

      switch (this.SlopeForm)
      {
        case SlopeModeEnum.Percent:
          slope = this.ApplySlope;
          break;
        case SlopeModeEnum.Decimal:
          slope = this.ApplySlope / 100;
          break;
      }
      // The high end is Length × slope + low end + structure drops. Length 50, ApplySlope 2 in
      // Decimal form (0.02), low 100 and drops 0.2 give 101.2.
      double endStartElev = ((this.Length * slope) + this.ApplyLowElev) + CalcElevationAdjustmentForStructureJumps();
      this.ApplyHighElev = double.Parse(Formatting.LeadingDigits(Formatting.CorrectPrecision(endStartElev, this.Precision), this.LeadingZeros));
    }
    private void UpdateLowElev()
    {
      double slope = 0.0;
      switch (this.SlopeForm)
      {
        case SlopeModeEnum.Percent:
          slope = this.ApplySlope;
          break;
        case SlopeModeEnum.Decimal:
          slope = this.ApplySlope / 100;
          break;
      }

      double endStartElev = (this.ApplyHighElev - CalcElevationAdjustmentForStructureJumps()) - (this.Length * slope);
      this.ApplyLowElev = double.Parse(Formatting.LeadingDigits(Formatting.CorrectPrecision(endStartElev, this.Precision), this.LeadingZeros));
    }

    /// <summary>
    /// For each child run, walks this run's parts in order starting from ApplyLowElev. It adds each
    /// pipe's length × slope plus the child's jump, and stops at the first structure that is the
    /// child's first part or an end structure of the child's first pipe. With low 100, a pipe 50
    /// long at 0.02 and a jump of 0.1, it reaches 101.1 before the shared structure. The rounded
    /// result becomes the child's ApplyLowElev, whose setter repeats the cascade one level down.
    /// </summary>
    private void UpdateChildrenBranchesStartElev()
    {
      foreach (PipeRunDisplay curRun in this.ChildRuns)
      {
        double foundStartElev = this.ApplyLowElev;
        foreach (PartInfoDisplay curPart in this.Parts)
        {
          bool wasFound = false;
          if (curPart.GetType() == typeof(PipeInfoDisplay))
          {
            PipeInfoDisplay curPipe = (PipeInfoDisplay)curPart;
            // A pipe's Slope is the value ApplySlope wrote, already divided by 100 in Decimal
            // form.
            foundStartElev = foundStartElev + (curPipe.Length * curPipe.Slope) + curRun.StructureElevJump;

          }
          else
          {
            // Each child run needs at least one part once a structure is reached here.
            PartInfoDisplay firstPart = curRun.Parts[0];
            if (firstPart.GetType() == typeof(PipeInfoDisplay))
            {
              var firstPipe = firstPart as PipeInfoDisplay;

              if (curPart.Name == firstPipe.StartStructure.Name || curPart.Name == firstPipe.EndStructure.Name)
              {
                wasFound = true;
              }
            }
            else if (curPart.Name == firstPart.Name)
            {
              wasFound = true;
            }
          }

          if (wasFound == true)
          {
            break;
          }
        }

        curRun.ApplyLowElev = double.Parse(Formatting.LeadingDigits(Formatting.CorrectPrecision(foundStartElev, this.Precision), this.LeadingZeros));
      }
    }

    /// <summary>
    /// Each child takes the parent's slope unchanged, and its setter then cascades into its own
    /// branches.
    /// </summary>
    private void UpdateChildrenBranchesApplySlope()
    {
      foreach (PipeRunDisplay curRun in this.ChildRuns)
      {
        curRun.ApplySlope = this.ApplySlope;
      }
    }
    private double CalcElevationAdjustmentForStructureJumps()
    {
      double jumpAmounts = 0.0;
      // Only a positive jump counts; a zero or negative jump gives no adjustment.
      if (this.StructureElevJump > 0)
      {
        int numOfStructures = this.NumberOfStructures;

        // A top-level run does not count its start structure, and no run counts its end structure.
        // With 4 structures and both ends being structures, a top-level run counts 2, so a jump of
        // 0.1 gives 0.2; a child run counts 3 and gives 0.3.
        if (this.IsStartPartStructure == true && this.IsAChildRun == false)
        {
          numOfStructures--;
        }

        if (this.IsEndPartStructure == true)
        {
          numOfStructures--;
        }

        jumpAmounts = (numOfStructures * this.StructureElevJump);
      }

      return jumpAmounts;
    }
    #endregion
    #endregion
  }

  /// <summary>
  /// A pipe part with its length, end elevations and slope. The owning run's ApplySlope overwrites
  /// Slope, while OrigSlope keeps the value read in.
  /// </summary>
  public class PipeInfoDisplay : PartInfoDisplay
  {
    #region Variables
    private double _length = 0.0;
    private double _elevStart = 0.0;
    private double _elevEnd = 0.0;
    private double _origSlope = 0.0;
    private double _slope = 0.0;
    /// <summary>
    /// The start and end structures are compared by Name when finding where a child run branches
    /// off.
    /// </summary>
    private StructureInfoDisplay _startStructure;
    private StructureInfoDisplay _endStructure;
    #endregion
    #region Public Variables
    #region Value
    public double Length
    {
      get { return _length; }
      set { _length = value; OnPropertyChanged(); }
    }
    public double ElevStart
    {
      get { return _elevStart; }
      set { _elevStart = value; OnPropertyChanged(); }
    }
    public double ElevEnd
    {
      get { return _elevEnd; }
      set { _elevEnd = value; OnPropertyChanged(); }
    }
    public double OrigSlope
    {
      get { return _origSlope; }
      set { _origSlope = value; OnPropertyChanged(); }
    }
    public double Slope
    {
      get { return _slope; }
      set { _slope = value; OnPropertyChanged(); }
    }
    public StructureInfoDisplay StartStructure
    {
      get { return _startStructure; }
      set { _startStructure = value; OnPropertyChanged(); }
    }
    public StructureInfoDisplay EndStructure
    {
      get { return _endStructure; }
      set { _endStructure = value; OnPropertyChanged(); }
    }

    #endregion
    #endregion
    #region Methods
    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public PipeInfoDisplay()
    {

    }
    /// <summary>
    /// Contructor for Pipe
    /// </summary>
    public PipeInfoDisplay(string handle, string name, double length, double elevStart, double elevEnd, double slope, StructureInfoDisplay startStructure, StructureInfoDisplay endStructure)
    {
      this.Handle = handle;
      this.Name = name;
      this.Length = length;
      this.ElevStart = elevStart;
      this.ElevEnd = elevEnd;
      this.OrigSlope = slope;
      this.Slope = slope;
      this.StartStructure = startStructure;
      this.EndStructure = endStructure;
    }
    #endregion
    #endregion
  }
  /// <summary>
  /// A structure part that carries only the Handle and Name inherited from PartInfoDisplay.
  /// </summary>
  public class StructureInfoDisplay : PartInfoDisplay
  {
    #region Methods
    #region Constructors
    /// <summary>
    /// Default Contructor
    /// </summary>
    public StructureInfoDisplay()
    {

    }
    /// <summary>
    /// Contructor for Structure
    /// </summary>
    public StructureInfoDisplay(string handle, string name)
    {
      this.Handle = handle;
      this.Name = name;
    }
    #endregion
    #endregion

  }
  /// <summary>
  /// Common base of pipe and structure entries. The runs tell them apart by exact runtime type.
  /// </summary>
  public class PartInfoDisplay : INotifyPropertyChanged
  {
    #region Variables
    private string _Handle;
    private string _Name;
    #endregion
    #region Public Variables
    /// <summary>
    /// Unlike the other display properties, Handle and Name do not raise PropertyChanged.
    /// </summary>
    public string Handle { get { return _Handle; } set { _Handle = value; } }
    public string Name { get { return _Name; } set { _Name = value; } }
    #endregion
    #region Methods
    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public PartInfoDisplay()
    {

    }
    #endregion
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public void TriggerChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
    #endregion
  }
}
