/*
 * Backs the expression editor dialog, which edits an IExpression's name, description, formula text
 * and result format through bound string properties that write straight into that object. Property
 * names for a label key come from the global application and fill Properties. PropertyList,
 * Functions and FormatList build new collections on every read for the view's pickers. The input,
 * property and function commands all funnel into InsertExpressionValue, which splices text in at
 * the preview box caret. CommandSelect runs the validators and closes with a true result only if
 * they pass and the expression has a name; CommandCancel closes with IsCancelled set.
 */
using PipeNetworkTools.Graphics;
using LorroRen.Interfaces.Labels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels
{
  public class VmExpressionEditor : VmPNPTContainerBase
  {
    /// <summary>
    /// Leaves Expression null and does not call SetDefaults, so window sizes and button texts stay
    /// at the base class values.
    /// </summary>
    public VmExpressionEditor()
    {
    }

    /// <summary>
    /// Loads the property names for the key but leaves Expression null, so the getters return empty
    /// strings until Expression is assigned.
    /// </summary>
    public VmExpressionEditor (string propertyKey)
    {
      if (!String.IsNullOrEmpty(propertyKey))
      {
        foreach (var item in RaldaTia.Modules.Globals.Application.GetPropertiesForLabel(propertyKey))
        {
          this.Properties.Add(item);
        }
        // PropertyList is computed from Properties on each read, so its change is raised by hand
        // after the fill for bindings to fetch it again.
        OnPropertyChanged("PropertyList");
      }
      SetDefaults();
    }

    public VmExpressionEditor(IExpression expression, string propertyKey)
    {

      if (!String.IsNullOrEmpty(propertyKey))
      {
        foreach (var item in RaldaTia.Modules.Globals.Application.GetPropertiesForLabel(propertyKey))
        {
          this.Properties.Add(item);
        }
        OnPropertyChanged("PropertyList");
      }

      this.Expression = expression;
      // An expression that already has a name gets its name and description fields collapsed; a
      // null or unnamed one keeps the default Visible.
      if (expression != null && !String.IsNullOrEmpty(expression.Name))
      {
        ShowNameDescription = System.Windows.Visibility.Collapsed;
      }

      // Must follow the ShowNameDescription assignment, since SetDefaults picks a height of 400
      // when it is Collapsed and 410 otherwise.
      SetDefaults();
    }

    public IExpression Expression;

    public bool IsCancelled { get; set; } = false;

    /// <summary>
    /// Defaults to Visible, the zero value of the enum.
    /// </summary>
    public System.Windows.Visibility ShowNameDescription { get; set; } 

    public ObservableCollection<IProperty> Properties { get; set; } = new ObservableCollection<IProperty>();
    public ObservableCollection<string> PropertyList
    {
      get
      {
        ObservableCollection<string> list_ = new ObservableCollection<string>();
        foreach (var value in Properties)
        {
          list_.Add(value.Name);
        }
        return list_;
      }
    }
    /// <summary>
    /// Names are kept sorted so every name comes after any shorter name that is its prefix, such as
    /// ATAN then ATAN2. ValidateExpressionText relies on that order when it walks the list in
    /// reverse.
    /// </summary>
    public ObservableCollection<string> Functions
    {
      get
      {
        return new ObservableCollection<string>()
        {
          "ABS",
          "ACOS",
          "ASIN",
          "ATAN",
          "ATAN2",
          "CEIL",
          "COS",
          "COSH",
          "COT",
          "COTH",
          "CSC",
          "CSCH",
          "DEG2GRAD",
          "DEG2RAD",
          "DRVSTN",
          "EXP",
          "FLOOR",
          "FMOD",
          "GRAD2DEG",
          "GRAD2RAD",
          "IF",
          "LOG",
          "LOG10",
          "MAX",
          "MIN",
          "POW",
          "POW10",
          "RAD2DEG",
          "RAD2GRAD",
          "ROUND",
          "ROUNDDOWN",
          "ROUNDUP",
          "SEC",
          "SECH",
          "SIN",
          "SINH",
          "SQR",
          "SQRT",
          "TAN",
          "TANH",
          "TRUNC"
        };
      }
    }

    /// <summary>
    /// The display strings offered for the result format; the SelectedFormatValue setter maps the
    /// chosen string back to a numeric code.
    /// </summary>
    public ObservableCollection<string> FormatList
    {
      get
      {
        return new ObservableCollection<string>()
        {
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeAngle,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeArea,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeCoordinate,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeDimension,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeDistance,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeDouble,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeElevation,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeGradeSlope,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeGrade,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeStation,
          RaldaTia.Localization.ListStrings.ExpressionFormatTypeVolume
        };
        
      }
    }

    /// <summary>
    /// ExpressionName, Description and ExpressionContent read through to Expression, giving "" when
    /// it is null. They raise PropertyChanged only when the new value differs.
    /// </summary>
    public string ExpressionName
    {
      get
      {
        return (this.Expression != null)? this.Expression.Name: "";
      }
      set
      {
        if (this.Expression.Name != value)
        {
          this.Expression.Name = value;
          OnPropertyChanged("ExpressionName");
        }
      }
    }
    public string Description
    {
      get
      {
        return (this.Expression != null) ? this.Expression.Description : "";
      }
      set
      {
        if (this.Expression.Description != value)
        {
          this.Expression.Description = value;
          OnPropertyChanged("Description");
        }
      }
    }
    public string ExpressionContent
    {
      get
      {
        return (this.Expression != null) ? this.Expression.ExpressionString : "";
      }
      set
      {
        if (this.Expression.ExpressionString != value)
        {
          this.Expression.ExpressionString = value;
          OnPropertyChanged("ExpressionContent");
        }

      }
    }
    /// <summary>
    /// Translates the numeric FormatResultAs code to its localized label; for example, 9 becomes
    /// the GradeSlope string. Codes outside 0 to 14 show as Double, and with no Expression the
    /// literal "Double" is returned.
    /// </summary>
    public string SelectedFormatValue
    {
      get
      {
        if (this.Expression != null)
        {
          switch (this.Expression.FormatResultAs)
          {
            case 0:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeAngle;
            case 1:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeArea;
            case 2:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeAzimuth;
            case 3:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeCoordinate;
            case 4:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeDimension;
            case 5:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeDirection;
            case 6:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeDistance;
            case 7:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeDouble;
            case 8:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeElevation;
            case 9:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeGradeSlope;
            case 10:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeLatitude;
            case 11:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeLongitude;
            case 12:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeGrade;
            case 13:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeStation;
            case 14:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeVolume;
            default:
              return RaldaTia.Localization.ListStrings.ExpressionFormatTypeDouble;
          }
        }
        return "Double";
      }
      set
      {
        // Compares against the same localized strings in the same order, so the setter inverts the
        // getter. Any unmatched string stores 7, the Double code. This setter raises no
        // PropertyChanged.
        if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeAngle)
          this.Expression.FormatResultAs = 0;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeArea)
          this.Expression.FormatResultAs = 1;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeAzimuth)
          this.Expression.FormatResultAs = 2;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeCoordinate)
          this.Expression.FormatResultAs = 3;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeDimension)
          this.Expression.FormatResultAs = 4;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeDirection)
          this.Expression.FormatResultAs = 5;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeDistance)
          this.Expression.FormatResultAs = 6;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeDouble)
          this.Expression.FormatResultAs = 7;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeElevation)
          this.Expression.FormatResultAs = 8;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeGradeSlope)
          this.Expression.FormatResultAs = 9;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeLatitude)
          this.Expression.FormatResultAs = 10;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeLongitude)
          this.Expression.FormatResultAs = 11;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeGrade)
          this.Expression.FormatResultAs = 12;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeStation)
          this.Expression.FormatResultAs = 13;
        else if (value == RaldaTia.Localization.ListStrings.ExpressionFormatTypeVolume)
          this.Expression.FormatResultAs = 14;
        else
          this.Expression.FormatResultAs = 7; //double
      }
    }

    //Main buttons 
    ICommand _cancel;
    ICommand _select;
    public ICommand CommandCancel
    {
      get
      {
        // Built once and cached in _cancel. x is the dialog Window; IsCancelled is set before the
        // window is closed, and no DialogResult is assigned.
        return _cancel ??
            (_cancel = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
            {
              if (x != null)
              {
                this.IsCancelled = true;
                ((Window)x).Close();
              }
            }));

      }
    }

    public ICommand CommandSelect
    {
      get
      {
        return _select ??
            (_select = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
            {
              if (x != null)
              {
                Window window = (Window)x;
                //validate the expression 
                string results = "";
                // The single & runs both validators. Both write results, so on failure the message
                // shown is the one ValidateExpressionText left, and valid is false if either
                // returns false.
                bool valid = (ValidateExpressionName(out results) & ValidateExpressionText(out results));
                if (!valid)
                {
                  MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(RaldaTia.Modules.Globals.AppData.AppName, RaldaTia.Localization.ErrorMessages.ErrorExpressionIncomplete, results, null);
                  return;
                }
                // When validation passes but the expression has no name, the window stays open and
                // no message is shown.
                if (!String.IsNullOrEmpty(this.Expression.Name))
                {
                  window.DialogResult = true;
                  window.Close();
                }
              }
            }));
      }

    }

    int _cursorLocationInPreviewBox = 0;
    /// <summary>
    /// InsertExpressionValue writes the backing field directly and moves the caret itself, so that
    /// path raises no change notification.
    /// </summary>
    public int CursorLocationInPreviewBox
    {
      get
      {
        return _cursorLocationInPreviewBox;
      }
      set
      {
        if (_cursorLocationInPreviewBox != value)
        {
          _cursorLocationInPreviewBox = value;
          OnPropertyChanged("CursorLocationInPreviewBox");
        }
      }
    }

    //Default window settings 
    public void SetDefaults()
    {
      // Apply and Cancel stay visible, Next and Previous are hidden, and the window is marked as a
      // secondary dialog. The height depends on ShowNameDescription, so this must run after that
      // property is set.
      this.ButtonApplyText = MELMEVEX_AppCoreResources.Localization.Translation.Label_Apply;
      this.ButtonCancelText = MELMEVEX_AppCoreResources.Localization.Translation.Label_Cancel;
      this.HelpVisibility = false;
      this.ButtonCancelIsEnabled = true;
      this.ButtonNextIsEnabled = false;
      this.ButtonPreviousIsEnabled = false;
      this.HideButtonPrevious = true;
      this.HideButtonNext = true;
      this.WindowHeight = (this.ShowNameDescription== Visibility.Collapsed) ? 400 : 410;
      this.WindowWidth = 400;
      this.WindowMinWidth = 400;
      this.WindowMinHeight = (this.ShowNameDescription == Visibility.Collapsed) ? 400 : 410;
      this.WindowTitle = RaldaTia.Modules.Globals.AppData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleExpressionEditor;
      this.CommandName = RaldaTia.Localization.UIStrings.WindowTitleExpressionEditor;
      this.WindowIconPath = Ui.AppLogo;
      this.CommandIconPath = Icons.Expression;
      this.IsSecondaryDlg = true;
    }

    //InputButton Buttons 
    ICommand _clickInputButton;
    public ICommand ClickInputButton
    {
      get
      {
        return _clickInputButton ??
            (_clickInputButton = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
            {
              if (x != null)
              {
                // x is an object[] holding the button text and the UserControl that contains the
                // preview box, which is found by the name ExpressionPreviewBox.
                object[] param = x as object[];
                string inputValue = (string)param[0];
                TextBox targetTextBox = ((UserControl)param[1]).FindName("ExpressionPreviewBox") as TextBox;

                // "C" clears the whole formula and returns before any insertion. "And" and "Or"
                // are inserted as the operators & and |, and any other label is inserted as it is.
                if (inputValue == "C")
                {
                  this.ExpressionContent = "";
                  return;
                }
                else if (inputValue == "And")
                {
                  inputValue = "&";
                }
                else if (inputValue == "Or")
                {
                  inputValue = "|";
                }
                InsertExpressionValue(inputValue, targetTextBox);
              }
            }));
      }

    }

    ICommand _clickPropertyButton;
    public ICommand ClickPropertyButton
    {
      get
      {
        return _clickPropertyButton ??
            (_clickPropertyButton = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
            {
              if (x != null)
              {
                // The parameter is the MultiBinding itself. Its first binding's Source is the
                // property name and its second binding's Source is the target TextBox; a name such
                // as Length is inserted as {Length}.
                System.Windows.Data.MultiBinding _mb = (System.Windows.Data.MultiBinding)x;
                System.Windows.Data.Binding _b = _mb.Bindings[0] as System.Windows.Data.Binding;
                string inputValue = "{" + (string)_b.Source + "}";

                System.Windows.Data.Binding _tb = _mb.Bindings[1] as System.Windows.Data.Binding;
                TextBox targetTextBox = (TextBox)_tb.Source;
                InsertExpressionValue(inputValue, targetTextBox);
              }
            }));
      }
    }

    ICommand _clickFunctionButton;
    public ICommand ClickFunctionButton
    {
      get
      {
        return _clickFunctionButton ??
            (_clickFunctionButton = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
            {
              if (x != null)
              {
                System.Windows.Data.MultiBinding _mb = (System.Windows.Data.MultiBinding)x;
                System.Windows.Data.Binding _fb = _mb.Bindings[0] as System.Windows.Data.Binding;
                // A function name is inserted with only its opening parenthesis, e.g. SQRT becomes
                // SQRT(, leaving the arguments and the closing parenthesis to the user.
                string inputValue = (string)_fb.Source + "(";

                System.Windows.Data.Binding _tb = _mb.Bindings[1] as System.Windows.Data.Binding;
                TextBox targetTextBox = (TextBox)_tb.Source;
                InsertExpressionValue(inputValue, targetTextBox);
              }
            }));
      }
    }

    //functions 
    public bool ButtonPressed { get; set; } = false;

    /// <summary>
    /// Splits ExpressionContent at the caret and places value between the two halves. Example:
    /// content 1+2, caret 2 and value ABS( give 1+ABS(2, with the caret moved to 2 + 4 = 6. A caret
    /// beyond the text length throws in Substring, and the catch leaves the content unchanged.
    /// </summary>
    private void InsertExpressionValue( string value, TextBox tb)
    {
      try
      {
        // Set on every insertion and never cleared within this class.
        ButtonPressed = true;
        int index = tb.CaretIndex;
        //get the current string 
        string existingStr = this.ExpressionContent;
        if (existingStr == null)
        {
          existingStr = "";
        }
        //get the left part
        string newStr = existingStr.Substring(0, index);
        _cursorLocationInPreviewBox = newStr.Length + value.Length;
        newStr = newStr + value + existingStr.Substring(index);

        //set the TextBox's value 
        this.ExpressionContent = newStr;
        tb.CaretIndex = _cursorLocationInPreviewBox;
      }
      catch(Exception ex)
      {

      }
    }
    /// <summary>
    /// Scans the text left to right. Where a function name starts, the first ( and ) of the
    /// remaining text are used to check for an empty or missing argument list, a nested parenthesis
    /// before the close, and comma counts. The first error stops the scan. The method returns false
    /// only for a missing or empty argument list; the other checks, which also flag valid nested
    /// calls such as MAX(ABS(x),1), only fill results.
    /// </summary>
    private bool ValidateExpressionText(out string results)
    {
      bool valid = true;
      results = "";
      string expressionText = this.ExpressionContent;
      while (expressionText.Length > 0)
      {
        // Reverse order tests longer names first, so ATAN2( matches ATAN2 rather than ATAN. A
        // match does not end this loop; the remaining names are tested against the shortened text.
        foreach(var value in this.Functions.Reverse())
        {
          if (expressionText.StartsWith(value))
          {
            // Both indexes come from the remaining text, which starts with the function name, so
            // they locate the first parentheses of this call. Example: ABS(x)+1 gives 3 and 5.
            int startIndex = expressionText.IndexOf('(');
            int endIndex = expressionText.IndexOf(')');

            // Example: ABS() gives 3 and 4, so endIndex equals startIndex + 1 and the scan stops.
            if (startIndex < 0 || endIndex < 0 || endIndex == startIndex + 1)
            {
              results = "parse error, unexpected expression end, expecting name, function, number, (, +, -, or !";
              valid = false;
              break;
            }

            int nextStartIndex = expressionText.Substring(startIndex + 1).IndexOf('(');

            if (nextStartIndex > 0)
            {
              if (endIndex > nextStartIndex)
              {
                results = "parse error, unexpected end, expecting )";
                break;
              }
            }

            //check functions with 2 required parameters 
            List<string> twoParamFunctions = new List<string>()
            {
              "ATAN2" ,
              "FMOD" ,
              "MIN",
              "MAX",
              "POW" ,
              "ROUNDDOWN" ,
              "ROUNDUP"
            };
            // For a two-argument name the first comma must come before the first ). For example,
            // POW(2,3) passes with the comma at 5 and the close at 7, while POW(2) has no comma.
            if (twoParamFunctions.Contains(value))
            {
              int commaIndex = expressionText.IndexOf(",");
              if (commaIndex < 0 || commaIndex > endIndex)
              {
                results = "wrong number of arguments";
                break;
              }
            }

            //check the IF function
            if (value == "IF")
            {
              int commaIndex = expressionText.IndexOf(',');
              int commaIndex2 = expressionText.Substring(commaIndex + 1).IndexOf(",");

              if (commaIndex < 0 || commaIndex2 < 0 || commaIndex > endIndex || commaIndex2 > endIndex)
              {
                results = "wrong number of arguments";
                break;
              }
            }

            // Keeps the ) so the shared step below drops it. For ABS(x)+1 the text becomes )+1 and
            // then +1, and scanning resumes one character at a time.
            expressionText = expressionText.Substring(endIndex);
          }
        }
        // Any message ends the whole scan, including the ones that leave valid true.
        if (results.Length > 0)
          break;
        expressionText = expressionText.Substring(1);
      }
      return valid;
    }
    private bool ValidateExpressionName(out string results)
    {
      bool valid = true;
      results = "";

      return valid;
    }
  }
}
