/*
 * Lets the user pick a pipe network in one of two ways. Clicking a pipe, structure, profile view
 * part or network resolves to the owning network's id. Pressing Enter opens a dialog listing
 * network names, and the chosen name is looked up. Every failure or cancel ends with
 * ObjectId.Null.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace RenvaLia.Alias
{
	/// <summary>
	/// Selection prompts from PipeNetworkTools GenSelectionPrompts used in PipeNetworkTools.PipeNetworkToolsServiceConnectionsCore
	/// </summary>
	public class GenSelectionPromptsAlias : PipeNetworkTools.GenSelectionPrompts
	{
		/// <summary>
		/// Method to return a PipeNetwork object based upon a selected ProfileViewPart, Structure or Pipe in the active drawing view. 
		/// </summary>
		/// <param name="title">Dialog title for the selection list.</param>
		/// <param name="prompt">Command line prompt</param>
		/// <param name="networkNamesToRemove">Network names to remove from the selection list</param>
		public static ObjectId PromptNetwork(string title, string prompt, List<string> networkNamesToRemove)
		{
			PromptStatus status;
			// Names in networkNamesToRemove are filtered out of the dialog list, so that list must
			// not be null.
			List<string> PipeNetworkNames = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false).Where(x => !networkNamesToRemove.Contains(x)).ToList();

			// The selector is built once and reused if the loop shows the dialog again.
			VmEntitySelector vmEntitySelector = new VmEntitySelector(
					PipeNetworkTools.PipeNetworkToolsCommands.appDataObject.appData.AppName,
					title,
					PromptStrings.PromptSelectDestinationNetwork,
					PipeNetworkNames,
					false,
					PipeNetworkTools.Graphics.Icons.PipeNetwork
				)
			{
				MenuVisibility = false
			};

			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			// The loop repeats only when the dialog closes with no name chosen, which re-issues
			// the drawing prompt.
			while (true)
			{
				ObjectId objId = PromptPipeStructure(doc, $"{Environment.NewLine}{prompt} <{PromptStrings.PromptEnterForDialog}>: ",
					out status);

				if (objId.IsNull)
				{
					// PromptStatus.None means Enter was pressed without picking anything, which
					// opens the list dialog.
					if (status == PromptStatus.None)
					{
						Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
						Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
						new Dlg_Container(new UC_ObjectListBox(), vmEntitySelector), true);

						try
						{
							if (vmEntitySelector.SelectedEntityName != "")
							{
								ObjectId networkId = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeNetworkIdByName(vmEntitySelector.SelectedEntityName);
								// A name that no longer resolves to a network is reported and
								// gives ObjectId.Null.
								if (networkId.IsNull)
								{
									Utils.WriteMessage(string.Format(ErrorMessages.ErrorSelectingPipeNetwork, vmEntitySelector.SelectedEntityName));
									return ObjectId.Null;
								}
								else
								{
									return networkId;
								}
							}
						}
						catch (Exception)
						{
							// Any exception during the lookup also gives ObjectId.Null, without a
							// message.
							return ObjectId.Null;
						}
					}
					else
					{
						// Any other status, such as a cancel, ends the prompt.
						Utils.WriteMessage(StringResources.CommandCancelled);
						return ObjectId.Null;
					}
				}
				else
				{
					Entity entity = objId.GetObject(OpenMode.ForRead) as Entity;

					// A profile view part maps through its model part to that part's network, and
					// pipes and structures give their own NetworkId. A network is returned as is,
					// and anything else gives ObjectId.Null.
					if (entity is ProfileViewPart pvPart)
					{
						Part part = pvPart.ModelPartId.GetObject(OpenMode.ForRead) as Part;
						return part.NetworkId;
					}
					else if (entity is Part part)
					{
						return part.NetworkId;
					}
					else if (entity is Network network)
					{
						return entity.ObjectId;
					}

					return ObjectId.Null;
				}
			}
		}
	}
}
