/*
 * Holds three block configurations, for circular, rectangular and end structures, and offers
 * commands that pass one of them to another's ApplyAttributesAndDynamics. Each command fixes the
 * block set passed as the argument, and the command parameter names the one whose method is
 * called. ToSetting and ApplySettings hand each of the three its own part of SettingsSRStructures.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;
using Blocks = PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks;
using Pipe_Network_Structure_Report_Settings;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels {
   public class VmStructures : BaseViewModel<SettingsSRStructures> {
      private Blocks.VmBlocks _circularStructure;
      private Blocks.VmBlocks _rectangularStructure;
      private Blocks.VmBlocks _endStructure;
      private RelayCommand _applyRectangular;
      private RelayCommand _applyCircular;
      private RelayCommand _applyEnd;

      public Blocks.VmBlocks CircularStructure {
         get => _circularStructure;
         set => SetProperty(ref _circularStructure, value);
      }
      public Blocks.VmBlocks RectangularStructure {
         get => _rectangularStructure;
         set => SetProperty(ref _rectangularStructure, value);
      }
      public Blocks.VmBlocks EndStructure {
         get => _endStructure;
         set => SetProperty(ref _endStructure, value);
      }

      /// <summary>
      /// All three are built from the same block definitions and structure properties, so they
      /// start from the same choices.
      /// </summary>
      public VmStructures(BaseViewModel parent, List<DatabaseServices.ObjectId> blkDefObjIds, IEnumerable<VmObjectProperty> structureProperties) : base(parent) {
         _circularStructure = new Blocks.VmBlocks(this, blkDefObjIds, structureProperties, true);
         _rectangularStructure = new Blocks.VmBlocks(this, blkDefObjIds, structureProperties, true);
         _endStructure = new Blocks.VmBlocks(this, blkDefObjIds, structureProperties, true);
      }

      public ICommand ApplyRectangular {
         // Created on first read and kept, so every binding gets the same command instance.
         get {
            if(_applyRectangular == null) {
               _applyRectangular = new RelayCommand(param => OnApplyRectangular(param));
            }
            return _applyRectangular;
         }
      }
      /// <summary>
      /// The parameter is read through ToString and must be "Circular" or "End"; null or any other
      /// text does nothing. Either way the rectangular set is the argument.
      /// </summary>
      private void OnApplyRectangular(object param) {
         if(param == null) {
            return;
         }
         switch(param.ToString()) {
         case "Circular":
            if(CircularStructure == null) {
               return;
            }
            if(RectangularStructure == null) {
               return;
            }
            CircularStructure.ApplyAttributesAndDynamics(RectangularStructure);
            break;
         case "End":
            if(EndStructure == null) {
               return;
            }
            if(RectangularStructure == null) {
               return;
            }
            EndStructure.ApplyAttributesAndDynamics(RectangularStructure);
            break;
         }
      }

      public ICommand ApplyCircular {
         get {
            if(_applyCircular == null) {
               _applyCircular = new RelayCommand(param => OnApplyCircular(param));
            }
            return _applyCircular;
         }
      }
      /// <summary>
      /// Same pattern with the circular set as the argument and "Rectangular" or "End" as the
      /// parameter text.
      /// </summary>
      private void OnApplyCircular(object param) {
         if(param == null) {
            return;
         }
         switch(param.ToString()) {
         case "Rectangular":
            RectangularStructure.ApplyAttributesAndDynamics(CircularStructure);
            break;
         case "End":
            EndStructure.ApplyAttributesAndDynamics(CircularStructure);
            break;
         }
      }

      public ICommand ApplyEnd {
         get {
            if(_applyEnd == null) {
               _applyEnd = new RelayCommand(param => OnApplyEnd(param));
            }
            return _applyEnd;
         }
      }
      /// <summary>
      /// Same pattern with the end set as the argument and "Rectangular" or "Circular" as the
      /// parameter text.
      /// </summary>
      private void OnApplyEnd(object param) {
         if(param == null) {
            return;
         }
         switch(param.ToString()) {
         case "Rectangular":
            RectangularStructure.ApplyAttributesAndDynamics(EndStructure);
            break;
         case "Circular":
            CircularStructure.ApplyAttributesAndDynamics(EndStructure);
            break;
         }
      }

      public override SettingsSRStructures ToSetting() {
         return new SettingsSRStructures() {
            StructureCircular = CircularStructure.ToSetting(),
            StructureRectangular = RectangularStructure.ToSetting(),
            StructureEnd = EndStructure.ToSetting()
         };
      }

      /// <summary>
      /// A null part inside the setting is passed on to that block set as is.
      /// </summary>
      public override void ApplySettings(SettingsSRStructures setting) {
         if(setting is null) {
            return;
         }
         CircularStructure.ApplySettings(setting.StructureCircular);
         RectangularStructure.ApplySettings(setting.StructureRectangular);
         EndStructure.ApplySettings(setting.StructureEnd);
      }
   }
}
