/*
 * Row view model for one pipe network structure, whose drop value and skip flag are stored as
 * xdata on that drawing object. The constructor reads both values from the xdata. Each property
 * set writes straight back to the drawing through AssignDrops or AssignSkips. Each write opens a
 * transaction and locks the active document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Civil.DatabaseServices;

using RaldaTia.Localization;
using RaldaTia.Modules;

using Settings;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteStructureSkips : INotifyPropertyChanged
    {
        #region Model members
        /// <summary>
        /// Kept from the constructor arguments and not read by the code shown.
        /// </summary>
        private SettingsAssignStructureSkips _settingsSkips;
        private SettingsAssignStructureDropValues _settingsDrops;
        private ObjectId _pipeStructureId;
        private double _assignedDrop;
        private bool _assignedSkip;
        #endregion

        #region Model properties
        public ObjectId PipeStructureId
        {
            get { return _pipeStructureId; }
        }

        public double AssignedDrop
        {
            get { return _assignedDrop; }
            // The xdata is written before listeners are notified; a failed write still leaves the
            // new value in memory.
            set { _assignedDrop = value; AssignDrops(); OnPropertyChanged(nameof(AssignedDrop)); }
        }

        public string AssignedSkip
        {
            get
            {
                if (_assignedSkip == true)
                {
                    return Keywords.KeywordTrue;
                }
                else
                {
                    return Keywords.KeywordFalse;
                }
            }
            set
            {
                // Any string other than the true keyword counts as false, including null.
                if (value == Keywords.KeywordTrue)
                {
                    _assignedSkip = true;
                }
                else
                {
                    _assignedSkip = false;
                }
                AssignSkips(); OnPropertyChanged(nameof(AssignedSkip));
            }
        }

        public string StructureName
        {
            get
            {
                if (_pipeStructureId != ObjectId.Null)
                {
                    return GenPipeNetworkFunctions.GetPartName(_pipeStructureId);
                }
                else
                {
                    return "";
                }
            }
        }

        #endregion

        #region constructors
        public VmPaletteStructureSkips()
        { }

        /// <summary>
        /// Sets fields directly rather than through the properties, so reading the current values
        /// writes nothing back to the drawing.
        /// </summary>
        public VmPaletteStructureSkips(ObjectId structureId, SettingsAssignStructureDropValues dropSettings, SettingsAssignStructureSkips skipSettings)
        {
            _settingsSkips = skipSettings;
            _settingsDrops = dropSettings;
            _pipeStructureId = structureId;
            _assignedDrop = 0.0;
            // For ObjectId.Null these defaults stay: skip true and drop 0.0.
            _assignedSkip = true;

            if (_pipeStructureId != ObjectId.Null)
            {
                string xDataDrop = GenPipeNetworkFunctions.XDATAGetStructureDrop(structureId, Globals.AppData);
                _assignedSkip = GenPipeNetworkFunctions.CheckForSkipXData(structureId, Globals.AppData);

                // xdata exists so use xdata for drop
                if (GenMath.IsNumeric(xDataDrop))
                {
                    double dXDataDrop = double.Parse(xDataDrop);
                    _assignedDrop = dXDataDrop;
                }
            }
        }
        #endregion

        public void AssignSkips()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                // The document lock is taken inside the transaction and released before it is
                // disposed.
                using (DocumentLock myLock = doc.LockDocument())
                {
                    try
                    {
                        // Opening the object only checks that the id resolves; a bad id throws and
                        // the catch ends the method without writing.
                        DBObject dbObject = trans.GetObject(_pipeStructureId, OpenMode.ForRead);

                        if (_assignedSkip == true)
                        {
                            GenPipeNetworkFunctions.AddStructureSkipXdata(_pipeStructureId, Globals.AppData);
                        }
                        else
                        {
                            GenPipeNetworkFunctions.RemoveStructureSkipXDATA(_pipeStructureId, Globals.AppData);
                        }

                        trans.Commit();
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
            }
        }

        public void AssignDrops()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                using (DocumentLock myLock = doc.LockDocument())
                {
                    try
                    {
                        // For an object that is not a Structure, the cast gives null and reading
                        // its Handle throws into the catch, so nothing is written.
                        Structure structure = trans.GetObject(_pipeStructureId, OpenMode.ForRead) as Structure;

                        // Stores the drop as text next to the structure's handle.
                        GenPipeNetworkFunctions.AddStructureDropXdata(_pipeStructureId, structure.Handle.ToString(), _assignedDrop.ToString(), Globals.AppData);

                        trans.Commit();
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Public so other code can notify a property by name; it has the same effect as
        /// OnPropertyChanged.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
