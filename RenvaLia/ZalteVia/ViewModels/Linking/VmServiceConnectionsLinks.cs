/*
 * A view model holds the list of service connection view models shown in a linking grid and
 * exposes commands that act on that list or on the rows ticked through IsRowSelectedLinking. Each
 * command handler opens the scope returned by GetDocLoc for its work and hands the selected rows
 * to the linking service or to the rows themselves. The public static Process methods take the
 * owner window, settings and service as arguments, so the two parents share one code path. Which
 * parent is set decides where the window and settings come from, and whether Add does anything.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using SCSettings.Enums;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using ZalteVia.Extensions;
using ZalteVia.Services;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.Views.Linking;

#endregion

namespace ZalteVia.ViewModels.Linking
{
	/// <summary>
	/// Serves two parents: a VmServiceConnectionsManager, which supplies a fixed starting list, or
	/// a VmServiceConnectionLinking, which starts empty and fills the list through Add.
	/// </summary>
	public class VmServiceConnectionsLinks : BaseViewModel
	{
		/// <summary>
		/// Every command handler calls into this service and opens its GetDocLoc scope.
		/// </summary>
		public readonly IServiceConnectionsLinkingService ServiceConnectionLinkingService;
		private bool _showAddButton;
		/// <summary>
		/// Backing fields for the command properties below; only Add and UpdateConflicts store the
		/// command they create here.
		/// </summary>
		public ICommand _add;
		public ICommand _remove;
		public ICommand _applyAll;
		public ICommand _updateAll;
		public ICommand _zoomToService;
		public ICommand _swapTemplate;
		public ICommand _updateMain;
		public ICommand _mainNetworkSwap;
		public ICommand _serviceConnectionRename;
		public ICommand _update;
		public ICommand _addBranchToServiceConnection;
		public ICommand _applyRuleSet;
		public ICommand _updateConflicts;

		/* ----- Observable Properties ----------------------------------------------------------------------------- */

		public ObservableCollection<VmServiceConnectionBase> ServiceConnections { get; set; }

		/// <summary>
		/// Typed as BaseViewModel so either parent fits; handlers use pattern matching to tell them
		/// apart and do nothing when neither type matches.
		/// </summary>
		public BaseViewModel Parent { get; set; }

		public bool ShowAddButton
		{
			get => _showAddButton;
			set => SetProperty(ref _showAddButton, value);
		}

		/// <summary>
		/// Manager mode copies the given list into the observable collection and hides the add
		/// button, since OnAdd works only under a VmServiceConnectionLinking parent.
		/// </summary>
		public VmServiceConnectionsLinks(VmServiceConnectionsManager parent, IServiceConnectionsLinkingService service, List<VmServiceConnectionBase> vmServiceConnections)
			: base(Icons.Name)
		{
			Parent = parent;
			ServiceConnectionLinkingService = service;
			ServiceConnections = new ObservableCollection<VmServiceConnectionBase>(vmServiceConnections);
			ShowAddButton = false;
		}

		/// <summary>
		/// Linking mode starts with an empty list that the user fills through Add, so the add
		/// button is shown.
		/// </summary>
		public VmServiceConnectionsLinks(VmServiceConnectionLinking parent, IServiceConnectionsLinkingService service)
			: base(Icons.Name)
		{
			Parent = parent;
			ServiceConnectionLinkingService = service;
			ServiceConnections = new ObservableCollection<VmServiceConnectionBase>();
			ShowAddButton = true;
		}

		#region Commands

		/// <summary>
		/// Command to add service connections to list.<br/>
		/// Opens create service connection window.
		/// </summary>
		public ICommand Add => _add ?? (_add = new RelayCommand(x => OnAdd()));

		/// <summary>
		/// Asks the service for service connections built from the parent's selection and appends
		/// them to the grid, reporting any collected errors in a dialog first.
		/// </summary>
		public void OnAdd()
		{
			// Under a manager parent the command returns at once, matching the hidden add button.
			if (Parent is not VmServiceConnectionLinking parent) return;
			try
			{
				using (ServiceConnectionLinkingService.GetDocLoc())
				{
					// The service connections window is hidden for network and network branch
					// selection so the drawing can be picked; other selection types keep it
					// visible.
					switch (parent.SelectionType)
					{
						case ServiceConnectionSelectionType.Network:
						case ServiceConnectionSelectionType.NetworkBranches:
							ServiceConnectionLinkingService.SetServiceConnectionsWindowVisibility(false);
							break;
					}

					// The service appends messages to this list through the ref parameter;
					// connections that were built are still returned and added even when errors
					// were reported.
					var errorsList = new List<string>();
					List<VmServiceConnectionBase> list = ServiceConnectionLinkingService.GetServiceConnections(parent, ref errorsList);

					if (errorsList.Count > 0)
					{
						// GetWindow may return null, in which case the dialog is shown with no
						// owner window.
						ServiceConnectionLinkingService.ShowTaskDialog(
							GetWindow(),
							UIStringsAlias.ServiceConnectionsLinksUserControlErrorTitle,
							string.Join(Environment.NewLine, errorsList)
						);
					}

					foreach (VmServiceConnectionBase service in list)
						ServiceConnections.Add(service);
				}
			}
			catch (Exception e)
			{
				// Any exception ends the add quietly; only its message is written to the debug
				// output, and rows appended before the failure stay in the list.
				Debug.WriteLine(e.Message);
			}
			finally
			{
				// Runs on success, early failure or exception, so the window is shown again even
				// when the switch above never hid it.
				ServiceConnectionLinkingService.SetServiceConnectionsWindowVisibility(true);
			}
		}

		/// <summary>
		/// Command to remove service connections from list.
		/// </summary>
		public ICommand Remove => _remove ?? new RelayCommand(x => OnRemove());

		/// <summary>
		/// Drops selected rows from the grid, turns off their highlight in the drawing, then passes
		/// their id and template type pairs to the service in one call.
		/// </summary>
		public void OnRemove()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> toRemove = ServiceConnections.Where(s => s.IsRowSelectedLinking).ToList();
				List<(Guid, ServiceConnectionType)> idsToRemove = new();

				// toRemove is a separate list, so removing rows from ServiceConnections inside
				// this loop does not disturb the enumeration.
				foreach (VmServiceConnectionBase service in toRemove.ToList())
				{
					// Rows with no template are skipped completely: they stay in the grid, keep
					// their highlight and are not sent to the service.
					if (service.Template == null) continue;

					idsToRemove.Add((service.Id, service.Template.TemplateType));
					ServiceConnections.Remove(service);
					// remove highlight
					service.ServiceConnectionService.Highlight(service.GetObjectIdsToHighlight(), false);
				}

				ServiceConnectionLinkingService.RemoveServiceConnectionIds(idsToRemove);
			}
		}

		// Applies all changed service connections.
		public ICommand ApplyAll => _applyAll ?? new RelayCommand(x => OnApplyAll());

		/// <summary>
		/// Pushes only rows whose HasChanges is set; unchanged rows are not touched, unlike
		/// UpdateAll, which updates every row.
		/// </summary>
		public void OnApplyAll()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> withChanges = ServiceConnections
					.Where(s => s.HasChanges)
					.ToList();

				foreach (VmServiceConnectionBase vm in withChanges) vm.UpdateServiceConnection(false);
			}
		}

		// Updates all service connections.
		public ICommand UpdateAll => _updateAll ?? new RelayCommand(x => OnUpdateAll());

		public void OnUpdateAll()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				foreach (VmServiceConnectionBase serviceConn in ServiceConnections)
				{
					serviceConn.UpdateServiceConnection(false);
				}

				// The null coalescing keeps WriteMessage from receiving null when the string
				// resource is missing.
				ServiceConnectionLinkingService.WriteMessage(UIStringsAlias.DoneUpdating ?? "");
			}
		}

		public ICommand ZoomToService => _zoomToService ?? new RelayCommand(x => OnZoomToService());

		/// <summary>
		/// Zooms once per selected row, in grid order, using the same object ids that highlighting
		/// uses.
		/// </summary>
		public void OnZoomToService()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				foreach (VmServiceConnectionBase service in ServiceConnections.Where(x => x.IsRowSelectedLinking))
				{
					service.ServiceConnectionService.ZoomToService(service.GetObjectIdsToHighlight());
				}

			}
		}
		

		public ICommand SwapTemplate => _swapTemplate ?? new RelayCommand(x => OnSwapTemplate());

		/// <summary>
		/// Only finds the owner window, the settings and the service for the parent type;
		/// ProcessSwapTemplate does the work.
		/// </summary>
		public void OnSwapTemplate()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(s => s.IsRowSelectedLinking)
					.ToList();

				if (Parent is VmServiceConnectionsManager manager)
				{
					ProcessSwapTemplate(
						manager.Window,
						manager.Settings,
						ServiceConnections,
						selectedConnections,
						ServiceConnectionLinkingService
					);
					return;
				}

				if (Parent is VmServiceConnectionLinking linking)
				{
					// In linking mode the window and settings come from the linking view model's
					// own parent, and the service is read from the linking view model and not from
					// this class.
					ProcessSwapTemplate(
						linking.Parent.Window,
						linking.Parent.Settings,
						ServiceConnections,
						selectedConnections,
						linking.ServiceConnectionsLinkingService
					);
					return;
				}
			}
		}

		/// <summary>
		/// Opens a modal picker seeded from the first selected row, applies the chosen setting,
		/// rule set and template to every selected row, then reports the ids whose template type
		/// changed to the service.
		/// </summary>
		public static void ProcessSwapTemplate(
			Window ownerWindow,
			VmServiceConnectionsSettings settings,
			ObservableCollection<VmServiceConnectionBase> serviceConnections,
			List<VmServiceConnectionBase> selectedConnections,
			IServiceConnectionsLinkingService serviceConnectionsLinkingService)
		{
			// checks for any selections
			if (!selectedConnections.Any())
			{
				serviceConnectionsLinkingService.ShowTaskDialog(
					ownerWindow,
					UIStringsAlias.SwapTemplateTitle,
					UIStringsAlias.NoServiceConnectionsSelectedMessage
				);
				return;
			}

			// Cannot be null here because the Any check above returned early on an empty
			// selection.
			VmServiceConnectionBase firstServiceConnection = selectedConnections.FirstOrDefault();
			VmServiceConnectionsSwapTemplate swapTemplateVmWindow =
				new VmServiceConnectionsSwapTemplate(settings, firstServiceConnection.Setting, firstServiceConnection.RuleSet, firstServiceConnection.Template);
			ServiceConnectionsSwapTemplate swapTemplateWindow = new ServiceConnectionsSwapTemplate(swapTemplateVmWindow);

			// cancel or close check
			if (!serviceConnectionsLinkingService.ShowModalWindow(ownerWindow, swapTemplateWindow)) return;

			// selected template is null check
			if (swapTemplateVmWindow.Template == null) return;

			// swap template implementation
			var swapTemplateTypeTuple = swapTemplateVmWindow.Template.GetTemplateType();
			// Filled by SwapVmServConn only for rows that must be converted to another view model
			// type; a swap within the same type adds nothing.
			List<(Guid, ServiceConnectionType, ServiceConnectionType)> idsToSwap = new();

			// loop through each service connection
			foreach (VmServiceConnectionBase serviceConnection in selectedConnections)
			{
				SwapVmServConn(
						serviceConnections,
						swapTemplateVmWindow.Setting,
						swapTemplateVmWindow.RuleSet,
						swapTemplateVmWindow.Template,
						swapTemplateTypeTuple,
						idsToSwap,
						serviceConnection
					);
			}

			// When every selected row kept its template type, the service is not called.
			if (!idsToSwap.Any()) return;
			serviceConnectionsLinkingService.MoveServiceConnectionIds(idsToSwap);
		}

		/// <summary>
		/// Swaps the view model.
		/// </summary>
		/// <param name="serviceConnections">The service connection list to manipulate.</param>
		/// <param name="vmSwapSetting">The new <see cref="VmServiceConnectionsSetting"/>.</param>
		/// <param name="vmSwapRuleSet">The new <see cref="VmRuleSet"/>.</param>
		/// <param name="vmSwapTemplate">The new <see cref="VmTemplateBase"/>.</param>
		/// <param name="templateType">The new templates service connection type.</param>
		/// <param name="idsToSwap">The list of ids to update.</param>
		/// <param name="serviceConnection">The view model to swap.</param>
		public static void SwapVmServConn(
			ObservableCollection<VmServiceConnectionBase> serviceConnections,
			VmServiceConnectionsSetting vmSwapSetting,
			VmRuleSet? vmSwapRuleSet,
			VmTemplateBase vmSwapTemplate,
			(ServiceConnectionType, Type) templateType,
			List<(Guid, ServiceConnectionType, ServiceConnectionType)> idsToSwap,
			VmServiceConnectionBase serviceConnection
		)
		{
			// Null rows and rows without a template are left unchanged and are not recorded in
			// idsToSwap.
			if (serviceConnection == null) return;
			if (serviceConnection.Template == null) return;

			// if the template type are the same -> only swaps properties not the view model.
			if (serviceConnection.Template.TemplateType == templateType.Item1)
			{
				// swap template
				if (serviceConnection.Template.Id != vmSwapTemplate.Id)
				{
					// Setting, rule set and template are replaced only when the template id
					// differs; choosing the same template skips this but still resets slope or
					// elevation and updates the row below.
					serviceConnection.Setting = vmSwapSetting;
					serviceConnection.RuleSet = vmSwapRuleSet;
					serviceConnection.Template = vmSwapTemplate;
				}

				// Copies the template's own value onto the row. For example, a slope row given a
				// VmTemplateSlope with Slope 2.0 gets Slope 2.0, while a template of another class
				// gives the fallback 1.0; elevation rows fall back to 50.0 in the same way.
				switch (serviceConnection)
				{
					case VmServiceConnectionSlope slope:
					{
						double newSlope = (vmSwapTemplate as VmTemplateSlope)?.Slope ?? 1.0;
						slope.Slope = newSlope;

						break;
					}
					case VmServiceConnectionElevation elevation:
					{
						double newElevation = (vmSwapTemplate as VmTemplateElevation)?.Elevation ?? 50.0;
						elevation.Elevation = newElevation;

						break;
					}
				}

				// The row is pushed to the drawing right away, so a same-type swap needs no call
				// to MoveServiceConnectionIds.
				serviceConnection.UpdateServiceConnection(false);
				return;
			}

			// different template types -> swaps the entire view model
			idsToSwap.Add((serviceConnection.Id, serviceConnection.Template.TemplateType, templateType.Item1));
			// The record holds the id, the old type and the new type; for a row of type A swapped
			// to a template of type B it holds (Id, A, B). The tuple's second item gives the view
			// model class that ConvertTo builds.
			VmServiceConnectionBase? newServConn = VmServiceConnectionBase.ConvertTo(serviceConnection, templateType.Item2, vmSwapSetting, vmSwapRuleSet, vmSwapTemplate);

			// If ConvertTo returns null, the old row stays in the grid while its id is still in
			// idsToSwap and is still passed to the service.
			if (newServConn != null) serviceConnections.ReplaceItem(serviceConnection, newServConn);
		}

		// updates the main pipe
		public ICommand UpdateMain => _updateMain ?? new RelayCommand(x => OnUpdateMain());

		public void OnUpdateMain()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(s => s.IsRowSelectedLinking)
					.ToList();

				if (Parent is VmServiceConnectionsManager manager)
				{
					ProcessUpdateMain(
						manager.Window,
						selectedConnections,
						ServiceConnectionLinkingService
					);
					return;
				}

				if (Parent is VmServiceConnectionLinking linking)
				{
					ProcessUpdateMain(
						linking.Parent.Window,
						selectedConnections,
						linking.ServiceConnectionsLinkingService
					);
					return;
				}
			}
		}

		/// <summary>
		/// Shows a dialog when nothing is selected; otherwise the service updates the main pipe of
		/// each selected row, one row at a time.
		/// </summary>
		public static void ProcessUpdateMain(Window ownerWindow, List<VmServiceConnectionBase> selectedConnections, IServiceConnectionsLinkingService serviceConnectionsLinkingService)
		{
			if (!selectedConnections.Any())
			{
				serviceConnectionsLinkingService.ShowTaskDialog(
					ownerWindow,
					UIStringsAlias.MainNetworkSwapTitle,
					UIStringsAlias.NoServiceConnectionsSelectedMessage
				);
				return;
			}

			foreach (VmServiceConnectionBase serviceConnection in selectedConnections)
				serviceConnectionsLinkingService.UpdateMainPipe(serviceConnection);
		}

		// updates the attached main pipe
		public ICommand MainNetworkSwap => _mainNetworkSwap ?? new RelayCommand(x => OnMainNetworkSwap());

		public void OnMainNetworkSwap()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(s => s.IsRowSelectedLinking)
					.ToList();

				if (Parent is VmServiceConnectionsManager manager)
				{
					ProcessMainNetworkSwap(manager.Window, selectedConnections, ServiceConnectionLinkingService);
					return;
				}

				if (Parent is VmServiceConnectionLinking linking)
				{
					ProcessMainNetworkSwap(linking.Parent.Window, selectedConnections, linking.ServiceConnectionsLinkingService);
					return;
				}
			}
		}

		/// <summary>
		/// Unlike ProcessUpdateMain, first gets one network id from the service and then attaches
		/// every selected row to that same network.
		/// </summary>
		public static void ProcessMainNetworkSwap(Window ownerWindow, List<VmServiceConnectionBase> selectedConnections, IServiceConnectionsLinkingService serviceConnectionsLinkingService)
		{
			if (!selectedConnections.Any())
			{
				serviceConnectionsLinkingService.ShowTaskDialog(
					ownerWindow,
					UIStringsAlias.MainNetworkSwapTitle,
					UIStringsAlias.NoServiceConnectionsSelectedMessage
				);
				return;
			}

			// When no network id is obtained, no row is changed and no message is shown here.
			if (!serviceConnectionsLinkingService.TryGetNetworkId(out IAcadObjectId networkId)) return;

			foreach (VmServiceConnectionBase serviceConnection in selectedConnections)
			{
				serviceConnectionsLinkingService.UpdateMainPipe(serviceConnection, networkId);
			}
		}

		// Creates the new service connections name from format.
		public ICommand ServiceConnectionRename => _serviceConnectionRename ?? new RelayCommand(x => OnServiceConnectionRename());

		public void OnServiceConnectionRename()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(s => s.IsRowSelectedLinking)
					.ToList();

				if (Parent is VmServiceConnectionsManager manager)
				{
					ProcessServiceConnectionApplyNameFormat(manager.Window, selectedConnections, ServiceConnectionLinkingService);
					return;
				}

				if (Parent is VmServiceConnectionLinking linking)
				{
					ProcessServiceConnectionApplyNameFormat(linking.Parent.Window, selectedConnections, linking.ServiceConnectionsLinkingService);
					return;
				}
			}
		}

		/// <summary>
		/// The format itself is applied by the service; this method only guards against an empty
		/// selection and calls the service once per row.
		/// </summary>
		public static void ProcessServiceConnectionApplyNameFormat(
			Window ownerWindow,
			List<VmServiceConnectionBase> selectedConnections,
			IServiceConnectionsLinkingService serviceConnectionsLinkingService)
		{
			if (!selectedConnections.Any())
			{
				serviceConnectionsLinkingService.ShowTaskDialog(
					ownerWindow,
					UIStringsAlias.ServiceConnectionApplyFormatTitle,
					UIStringsAlias.NoServiceConnectionsSelectedMessage
				);
				return;
			}

			foreach (VmServiceConnectionBase serviceConnection in selectedConnections)
				serviceConnectionsLinkingService.ApplyNameFormat(serviceConnection);
		}

		// updates certain selected service connection
		public ICommand Update => _update ?? new RelayCommand(x => OnUpdate());

		/// <summary>
		/// Same as UpdateAll but limited to selected rows, and it writes no completion message.
		/// </summary>
		public void OnUpdate()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				foreach (VmServiceConnectionBase serviceConn in ServiceConnections.Where(x => x.IsRowSelectedLinking))
				{
					serviceConn.UpdateServiceConnection(false);
				}
			}
		}

		// adds a new branch to a service connection
		public ICommand AddBranchToServiceConnection => _addBranchToServiceConnection ?? new RelayCommand(x => OnAddBranchToServiceConnection());

		/// <summary>
		/// Passes the selection straight through, even when it is empty; the service alone decides
		/// what an empty list means.
		/// </summary>
		public void OnAddBranchToServiceConnection()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				var list = ServiceConnections.Where(x => x.IsRowSelectedLinking).ToList();
				ServiceConnectionLinkingService.AddBranchToServiceConnections(list);
			}
		}

		// applies full rule set to selected service connections
		public ICommand ApplyRuleSet => _applyRuleSet ?? new RelayCommand(x => OnApplyRuleSet());

		public void OnApplyRuleSet()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(x => x.IsRowSelectedLinking)
					.ToList();

				// The full grid goes along with the selection, and the service is passed to itself
				// as an argument.
				ServiceConnectionLinkingService.ApplyRuleSet(
					ServiceConnections,
					selectedConnections,
					ServiceConnectionLinkingService
				);
			}
		}

		/// <summary>
		/// Caches its command, so the same instance is returned on every read.
		/// </summary>
		public ICommand UpdateConflicts => _updateConflicts ?? (_updateConflicts = new RelayCommand(x => OnUpdateConflicts()));

		public void OnUpdateConflicts()
		{
			using (ServiceConnectionLinkingService.GetDocLoc())
			{
				List<VmServiceConnectionBase> selectedConnections = ServiceConnections
					.Where(s => s.IsRowSelectedLinking)
					.ToList();

				ServiceConnectionLinkingService.UpdateConflicts(selectedConnections);
			}
		}
		#endregion

		// gets the window from parent
		private Window? GetWindow()
		{
			// Linking mode takes the window from the linking view model's parent; a null result
			// means neither parent type matched.
			if (Parent is VmServiceConnectionLinking linking) return linking.Parent.Window;
			if (Parent is VmServiceConnectionsManager manager) return manager.Window;
			return null;
		}
	}
}
