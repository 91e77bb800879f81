/*
 * Lists the structure part families and sizes of one parts list in the drawing for a picker.
 * Setting SelectedPipeNetworkPartsListId announces StructurePartsList and StructurePartsListView.
 * Reading either one rebuilds the family-and-size tree from the active document's database in a
 * transaction that only reads and is then aborted. SelectedStructurePartSize drives the apply
 * button, so apply stays disabled until a size is picked.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPartsListStructures : VmPNPTContainerBase
    {
        /// <summary>
        /// Free text for the chosen part; it is stored and announced but not read by the list
        /// building below.
        /// </summary>
        private string _selectedStructurePartName;
        private ObjectId _selectedPipeNetworkPartsListId;
        private VmPartsListPartSize _selectedStructurePartSize;

        /// <summary>
        /// Every read builds a new StructurePartsList and returns its default view grouped and
        /// sorted by family name, so families that share a name appear under one heading, in
        /// alphabetical order.
        /// </summary>
        public ICollectionView StructurePartsListView
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(StructurePartsList);
                view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(VmPartsListPartFamily.PartFamilyName)));
                view.SortDescriptions.Add(new SortDescription(nameof(VmPartsListPartFamily.PartFamilyName), ListSortDirection.Ascending));
                return view;
            }
        }

        public string SelectedStructurePart
        {
            get => _selectedStructurePartName;
            set
            {
                _selectedStructurePartName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting a new parts list raises StructurePartsList so bound lists reload it;
        /// StructurePartsListView is raised as well.
        /// </summary>
        public ObjectId SelectedPipeNetworkPartsListId
        {
            get => _selectedPipeNetworkPartsListId;
            set
            {
                _selectedPipeNetworkPartsListId = value;
                OnPropertyChanged();
                TriggerChanged(nameof(StructurePartsList));
                TriggerChanged(nameof(StructurePartsListView));
            }
        }

        /// <summary>
        /// Null disables the apply button and any size enables it, so clearing the selection also
        /// blocks apply.
        /// </summary>
        public VmPartsListPartSize SelectedStructurePartSize
        {
            get => _selectedStructurePartSize;
            set
            {
                _selectedStructurePartSize = value;
                if (value == null)
                {
                    ButtonApplyIsEnabled = false;
                }
                else
                {
                    ButtonApplyIsEnabled = true;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt from the database on each read, so bindings pick up a new parts list only after
        /// a change notification; the collection is new each time and edits to it never reach the
        /// drawing.
        /// </summary>
        public ObservableCollection<VmPartsListPartFamily> StructurePartsList
        {
            get
            {
                ObservableCollection<VmPartsListPartFamily> partFamilies = new ObservableCollection<VmPartsListPartFamily>();

                // The transaction opens even when no parts list is set and is aborted below in
                // every case, since nothing is written.
                using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // With ObjectId.Null nothing is looked up and an empty collection is returned.
                    if (_selectedPipeNetworkPartsListId != ObjectId.Null)
                    {
                        // A failure on the parts list or a family stops the loop and returns the
                        // families collected up to that point.
                        try
                        {
                            // The as-cast yields null when the id is not a parts list, which also
                            // leaves the result empty.
                            PartsList pipePartsList = trans.GetObject(_selectedPipeNetworkPartsListId, OpenMode.ForRead) as PartsList;
                            if (pipePartsList != null)
                            {
                                // foreach part family
                                foreach (ObjectId partFamilyId in pipePartsList.GetPartFamilyIdsByDomain(DomainType.Structure))
                                {
                                    // Only structure-domain families are visited; each readable
                                    // family becomes one entry even when none of its sizes can be
                                    // read.
                                    PartFamily partFamily = trans.GetObject(partFamilyId, OpenMode.ForRead) as PartFamily;
                                    if (partFamily != null)
                                    {
                                        VmPartsListPartFamily partsListPartFamily = new VmPartsListPartFamily();
                                        partsListPartFamily.PartFamilyName = partFamily.Name;
                                        partsListPartFamily.PartFamilyId = partFamily.ObjectId;
                                        // Sizes are appended in index order, from 0 to
                                        // PartSizeCount - 1.
                                        partsListPartFamily.PartSizes = new ObservableCollection<VmPartsListPartSize>();

                                        // foreach part size
                                        for (int i = 0; i < partFamily.PartSizeCount; i++)
                                        {
                                            // A failing size is skipped on its own, so with four
                                            // sizes where index 2 throws, indexes 0, 1 and 3 still
                                            // appear.
                                            try
                                            {
                                                // Opening the size by its ObjectId depends on the
                                                // transaction above still being active.
                                                PartSize partSize = partFamily[i].GetObject(OpenMode.ForRead) as PartSize;
                                                if (partSize != null)
                                                {
                                                    VmPartsListPartSize partsListPartSize = new VmPartsListPartSize();
                                                    partsListPartSize.PartSizeId = partSize.ObjectId;
                                                    partsListPartSize.PartSizeName = partSize.Name;
                                                    // The family id is stored on each size so a picked
                                                    // size can be traced to its family.
                                                    partsListPartSize.PartFamilyId = partFamily.ObjectId;
                                                    partsListPartFamily.PartSizes.Add(partsListPartSize);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }

                                        partFamilies.Add(partsListPartFamily);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Abort rolls back a pass that only read; the names and ids were already
                    // copied into plain view-model values.
                    trans.Abort();
                }

                return partFamilies;
            }
        }
        public VmPartsListStructures() : base()
        {
        }
        /// <summary>
        /// Assigns the field without announcing it; the lists are built when first read.
        /// </summary>
        public VmPartsListStructures(ObjectId selectedPipeNetworkPartsListId) : this()
        {
            _selectedPipeNetworkPartsListId = selectedPipeNetworkPartsListId;
        }
    }
}
