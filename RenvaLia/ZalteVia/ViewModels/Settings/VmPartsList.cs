/*
 * Holds one parts list's name and object id together with its pipe and structure families, which
 * VmPartSelect reads to fill its family choices.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Windows;
using PipeNetworkTools.Graphics;

namespace ZalteVia.ViewModels.Settings
{
    public class VmPartsList : BaseViewModel
    {
        public IAcadObjectId PartsListObjId { get; set; }
        public List<VmPartsListPartFamilyWrapper> PipeFamilies { get; set; }
        public List<VmPartsListPartFamilyWrapper> StructureFamilies { get; set; }
        /// <summary>
        /// The constructor leaves PipeFamilies and StructureFamilies unset, so callers assign them
        /// after construction.
        /// </summary>
        public VmPartsList(string name, IAcadObjectId partsListObjId) : base(name, Icons.Part_Family)
        {
            Name = name;
            PartsListObjId = partsListObjId;
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            throw new System.NotImplementedException();
        }
    }
}
