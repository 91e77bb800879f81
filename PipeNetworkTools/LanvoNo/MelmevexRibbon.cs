/*
 * Builds an AutoCAD ribbon tab through ComponentManager.Ribbon and attaches one RibbonPanel for
 * each RibbonPanelSource held in RibbonSourcePanels. The default constructor creates an empty
 * "Sample" tab. The five-argument constructor creates the named tab and adds its panels. The
 * two-argument constructor wraps a tab that already exists and only adds panels.
 * AddPanelsAndUpdates needs RibTab to be set first, either by CreateRibbon or by a constructor.
 */
using Autodesk.Windows;
using MELMEVEX_AppCoreResources.Core;
using LanvoNo.RibbonHelpers;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanvoNo
{
    //Create Ribbon tab - the core of our AutoCAD ribbon!
    public class MelmevexRibbon
    {
        /// <summary>
        /// Only the five-argument constructor assigns these three fields; the other constructors
        /// leave them null.
        /// </summary>
        SoftwareDefinition AppDefinition;
        string UpdateMessage;
        string UpdateButtonToHighlight;
        public RibbonTab RibTab { get; set; }
        public string RibbonTabName { get; set; }
        public List<RibbonPanelSource> RibbonSourcePanels  { get; set; }
        

        //Create empty ribbon tab and panels to insert later...
        public MelmevexRibbon()
        {
            RibbonTabName = "Sample";
            RibbonSourcePanels = new List<RibbonPanelSource>();
            CreateRibbon();
            
            

        }
        public MelmevexRibbon(string tabName, List<RibbonPanelSource> panels, SoftwareDefinition SoftwareDefinition, string UpdateAvailableMessage, string RibbonCommandName)
        {
            AppDefinition = SoftwareDefinition;
            UpdateMessage = UpdateAvailableMessage;
            UpdateButtonToHighlight = RibbonCommandName;
            RibbonSourcePanels = new List<RibbonPanelSource>();
            RibbonTabName = tabName;
            RibbonSourcePanels = panels;
            CreateRibbon();
            AddPanelsAndUpdates();
            
        }

        /// <summary>
        /// No tab is created or registered with ComponentManager here. A null panels list leaves an
        /// empty list, so AddPanelsAndUpdates then adds nothing.
        /// </summary>
        public MelmevexRibbon(RibbonTab ribTab, List<RibbonPanelSource> panels)
        {
            RibTab = ribTab;
            RibbonSourcePanels = new List<RibbonPanelSource>();
            if (panels != null)
                RibbonSourcePanels = panels;
            AddPanelsAndUpdates();
        }

        //Create Ribbon tab for AutoCAD
        public void CreateRibbon()
        {
                RibTab = new RibbonTab();
                RibTab.Title = this.RibbonTabName;
                // The Id is the title with spaces removed, so "Pipe Tools" gives "PipeTools".
                // ComponentManager.Ribbon must already exist for the next line.
                RibTab.Id = this.RibbonTabName.Replace(" ", "");
                ComponentManager.Ribbon.Tabs.Add(RibTab);
                
        }

        /// <summary>
        /// Each call builds and registers a brand-new tab, so calling it while the tab is still
        /// present adds a second one.
        /// </summary>
        public void CreateRibbonAndAddPanels()
        {
            CreateRibbon();
            AddPanelsAndUpdates();
        }

        /// <summary>
        /// Each source is wrapped in a new RibbonPanel. Calling this twice on the same tab adds
        /// every panel again.
        /// </summary>
        public void AddPanelsAndUpdates()
        {
            foreach (RibbonPanelSource rps in RibbonSourcePanels)
            {
                RibbonPanel ribPan = new RibbonPanel();
                ribPan.Source = rps;
                RibTab.Panels.Add(ribPan);
            }
        }
    }
}
