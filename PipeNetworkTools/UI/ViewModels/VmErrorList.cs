/*
 * Shows the Error-level entries of an ILog in a list dialog and lets the user export them to a
 * text file. The constructor sets the window layout, then copies each Error entry, as rendered by
 * FormatLogData, into ListItems once. CommandSelect is bound to the Apply button, which is
 * relabelled Export. It walks _log.LogData again with the same filter and format, so the file and
 * the list share one line layout.
 */
using MELMEVEX_AppCoreResources.Core;
using FenviLia.Enums;
using LorroRen.Interfaces;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels
{
  public class VmErrorList : VmEntitySelector
  {
    private ILog _log;
    /// <summary>
    /// Entries are filtered by level alone, so a log with no errors yields an empty list. ListItems
    /// is filled only here and is not refreshed anywhere in this class.
    /// </summary>
    public VmErrorList(ILog log) : base ()
    {
      SetWindowDefaults();
      _log = log;
      foreach(var value in _log.LogData)
      {
        if(value.LogLevel == LogLevel.Error)
        {
          ListItem item = new ListItem();
          item.Text = FormatLogData(value);
          this.ListItems.Add(item);
        }
      }
    }

    /// <summary>
    /// The title gets the application name prefix only when the global Application object exists.
    /// The Next and Previous buttons are hidden, leaving Export and Close.
    /// </summary>
    private void SetWindowDefaults()
    {
      this.WindowWidth = 800;
      this.WindowHeight = 600;
      if(RaldaTia.Modules.Globals.Application != null)
      {
        this.WindowTitle = RaldaTia.Modules.Globals.Application.AppData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleErrorLog;
      }
      this.CommandName = RaldaTia.Localization.UIStrings.WindowTitleErrorLog;
      this.CommandIconPath = "pack://application:,,,/RaldaTia;component/Resources/Icon_ErrorComment_256x256.png";
      this.WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
      this.HideButtonNext = true;
      this.HideButtonPrevious = true;
      this.ButtonApplyText = RaldaTia.Localization.Keywords.KeywordExport;
      this.ButtonCancelText = RaldaTia.Localization.Keywords.KeywordClose;
      this.HelpVisibility = false;
      this.MenuVisibility = false;
    }

    private string FormatLogData(ILogData data)
    {
      return data.CallerFilePath + "," + data.CallerMemberName + "," + data.CallerLineNumber + "," + data.LogLevel + "," + data.Contents;
    }

    ICommand _select;
    public ICommand CommandSelect
    {
      get
      {
        return _select ??
            (_select = new RelayCommand(x =>
            {
              // x is the hosting Window passed as the command parameter; a null parameter makes
              // Export do nothing.
              if (x != null)
              {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = @"(*.txt)|*.txt";
                saveFileDialog.AddExtension = true;
                saveFileDialog.Title = RaldaTia.Localization.UIStrings.WindowTitleSaveFileAs;
                saveFileDialog.OverwritePrompt = true;

                // The dialog closes with a true result once the file is written. A write error is
                // shown and the window stays open. Cancelling the save dialog leaves the window
                // open.
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                  try
                  {
                    // File.Create truncates an existing file; OverwritePrompt has already asked
                    // the user to confirm that.
                    using (FileStream fs = File.Create(saveFileDialog.FileName))
                    {
                      using (StreamWriter file = new StreamWriter(fs))
                      {
                        foreach (var value in _log.LogData)
                        {
                          if (value.LogLevel == LogLevel.Error)
                          {
                            file.WriteLine(FormatLogData(value));
                          }
                        }
                      }
                    }
                  }
                  catch(Exception ex)
                  {
                    MessageBox.Show(ex.Message, RaldaTia.Localization.UIStrings.WindowTitleErrorLog, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                  }
                  ((Window)x).DialogResult = true;
                  ((Window)x).Close();
                }
              }

            }));

      }
    }

    }



}
