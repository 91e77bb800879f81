/*
 * Abstract base for template parts. It gives each part an Id, a parent template, an Order used by
 * CompareTo, and a collection of connection structures. That collection is shown through its
 * default collection view, sorted ascending by Order. Derived parts build on the two Add...Base
 * helpers and implement drawing, restoring saved structure links, default ends, removal and error
 * checks.
 */
using ZalteVia.Preview;
using SCSettings.Enums;
using SCSettings.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ZalteVia.Extensions;

namespace ZalteVia.ViewModels.Settings.Templates
{
    /// <summary>
    /// Base for template parts; parts compare by Order and keep their connection structures in a
    /// view sorted by Order.
    /// </summary>
    public abstract class VmPart : BaseViewModel, IComparable<VmPart>
    {
        private int _order;

        /// <summary>
        /// Static, so a single value is shared by every part, and changing it affects all of them.
        /// </summary>
        public static double TextHeight = 12;

        public VmTemplateCustom Parent { get; set; }
        public Guid Id { get; set; }
        public int Order { get => _order; set => SetProperty(ref _order, value); }
        public ServiceConnectionPartType PartType { get; set; }

         /// <summary>
         /// The sorted view is built over the instance created in the constructor. Assigning a new
         /// collection here leaves SortedConnectionStructures showing the old one.
         /// </summary>
         public ObservableCollection<VmStructure> ConnectionStructures { get; set; }

        private readonly ICollectionView _sortedConnectionStructures;
        public ICollectionView SortedConnectionStructures => _sortedConnectionStructures;

        public string Error { get; set; }
        public string ErrorToolTip { get; set; }

        public VmPart(VmTemplateCustom parent) : base(PipeNetworkTools.Graphics.Icons.FilterParts)
        {
            // A new part gets a fresh Guid, while the loading constructor keeps the saved Id so
            // that stored links by id still match.
            Id = Guid.NewGuid();
            Parent = parent;
             Name = "P";
            ConnectionStructures = new ObservableCollection<VmStructure>();
            // The default view sorts the bound collection by its Order property; renaming Order on
            // the structure would silently stop the sort.
            _sortedConnectionStructures = CollectionViewSource.GetDefaultView(ConnectionStructures);
            _sortedConnectionStructures.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
        }

        public VmPart(VmTemplateCustom parent, SettingsPart part) : base(PipeNetworkTools.Graphics.Icons.FilterParts)
        {
            Id = part.Id;
            Parent = parent;
             // The saved Order is not read here; the derived constructor must set it.
             Name = part.Name;
            ConnectionStructures = new ObservableCollection<VmStructure>();
            _sortedConnectionStructures = CollectionViewSource.GetDefaultView(ConnectionStructures);
            _sortedConnectionStructures.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
        }
        
        /// <summary>
        /// Adding a structure that is already present does nothing; the bulk add below does no such
        /// check.
        /// </summary>
        internal void AddConnectionStructureBase(VmStructure vmStructure)
        {
            if (ConnectionStructures.Contains(vmStructure))
            {
                return;
            }
            ConnectionStructures.Add(vmStructure);
        }

        internal void AddConnectionStructuresBase(IEnumerable<VmStructure> vmStructures)
        {
            // Uses the project's AddRange extension, which receives all structures in the given
            // sequence.
            ConnectionStructures.AddRange(vmStructures);
        }

        public int CompareTo(VmPart other)
        {
            // A null part sorts before any part.
            if (other == null) return 1;
            // Equal orders compare as 0, so their relative position is not decided here. An Order
            // of 2 against 5 gives a negative result, placing this part first.
            return this.Order.CompareTo(other.Order);
        }
        
        public abstract List<VisualObject> GetVisuals(VmCanvasDisplaySettings settings, double adjustment, bool isSelected, bool showLabels);

        public abstract void UpdateConnectionStructures(List<VmStructure> connectionStructures, SettingsPart partSetting);
        
        public abstract void AddConnectionStructure(VmStructure vmStructure);

        public abstract void AddConnectionStructures(IEnumerable<VmStructure> vmStructures);

        public abstract void RemoveConnectionStructure(VmStructure vmStructure);


        public abstract void SetDefaultConnectionStructures();

        public abstract bool HasTemplateErrors( out List<string> errors);
        
    }
}
