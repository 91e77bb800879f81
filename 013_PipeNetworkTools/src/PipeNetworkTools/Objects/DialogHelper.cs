/*
 * Opens the add-in's modal WPF dialogs over the AutoCAD main window. Each method builds a view
 * model, wraps the matching user control in the shared container dialog, blocks until it closes
 * and returns its DialogResult.
 */
using Autodesk.AutoCAD.ApplicationServices;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Modules;
using LorroRen.Interfaces;
using Settings;
using System;
using UserControl = System.Windows.Controls.UserControl;

namespace PipeNetworkTools.Objects
{
	using FlexLicense;
	public static class DialogHelper
	{
		/// <summary>
		/// Show the settings dialog and return its dialog result
		/// </summary>
		/// <param name="settingsCollection"></param>
		/// <param name="settingsType"></param>
		/// <param name="appData"></param>
		/// <returns></returns>
		public static bool? ShowSettings(SettingsCollection settingsCollection, Type settingsType = null, FlexAppData? appData = null)
		{
			VmSettings vm = new VmSettings(settingsCollection, appData);
			// The view model's AppCommon is built from the global license data, not from the
			// appData argument, so the application details follow the globally licensed feature.
			vm.AppCommon = new AppCommon(Globals.AppData);
			vm.AppCommon.software = ((PipeNetworkTools.Objects.AppCommon)vm.AppCommon).software;

			// settingsType may be null; it is handed to the tab control unchanged.
			UserControl content = new UcSettingsTabControl(vm, settingsType);
			Dlg_Container dialog = new Dlg_Container(content, vm);
			// ShowModalWindow blocks until the dialog closes, so DialogResult is read only after
			// the user finishes.
			Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

			return dialog.DialogResult;
		}

		/// <summary>
		/// Show the error log
		/// </summary>
		/// <param name="log"></param>
		public static bool? ShowErrorLog(ILog log)
		{
			VmErrorList vm = new VmErrorList(log);

			// Create WPF dialog
			UserControl content = new UC_ObjectListBox(vm);
			Dlg_Container dialog = new Dlg_Container(content, vm);
			Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);

			return dialog.DialogResult;
		}
	}
}
