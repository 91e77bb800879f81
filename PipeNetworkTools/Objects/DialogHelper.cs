/*
 * Opens the add-in's settings and error-log dialogs modally over the AutoCAD main window: each
 * method pairs a view model with its user control inside a Dlg_Container, blocks in
 * ShowModalWindow until the window closes, then returns the window's DialogResult.
 */
using Autodesk.AutoCAD.Windows;
using FlexLicense;
using Settings;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Modules;
using System;
using LorroRen.Interfaces;

namespace PipeNetworkTools.Objects
{
   public static class DialogHelper
   {
      public static bool? ShowSettings(SettingsCollection settingsCollection, Type settingsType = null, FlexAppData appData = null)
      {
         VmSettings vm = new VmSettings(settingsCollection, appData);

         // Built from Globals.AppData, not from the appData argument, so the product described in
         // the dialog follows the global feature code even when another appData is passed.
         AppCommon appCommon = new AppCommon(Globals.AppData);
         vm.AppCommon = appCommon;

         vm.AppCommon.software = appCommon.software;

         Dlg_Container win = new Dlg_Container(new UcSettingsTabControl(vm, settingsType), vm);
         Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, win, true);
         return win.DialogResult;
      }

      public static bool? ShowErrorLog(ILog log)
      {
         VmErrorList vm = new VmErrorList(log);
         Dlg_Container win = new Dlg_Container(new UC_ObjectListBox(vm), vm);
         Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, win, true);
         return win.DialogResult;
      }

   }
}
