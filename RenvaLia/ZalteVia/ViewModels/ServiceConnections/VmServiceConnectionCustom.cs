/*
 * Custom service connection. Its highlight ids are the curve ids of every link on every branch,
 * kept only when the service reports them valid and with duplicates removed. An update goes
 * through the service, then refreshes Conflicts, clears HasChanges and writes the processed
 * message.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.Extensions;
using ZalteVia.Services;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVia.ViewModels.ServiceConnections
{
    public class VmServiceConnectionCustom : VmServiceConnectionBase
    {
        public VmServiceConnectionCustom(IServiceConnectionService serviceConnection, VmServiceConnectionsSetting vmSetting, VmRuleSet vmRuleSet, VmTemplateBase vmTemplate, IAcadObjectId lateralObjId, IAcadObjectId surfObjId) : base(serviceConnection, vmSetting, vmRuleSet, vmTemplate, lateralObjId, surfObjId)
        {
            // The base constructor's source assignments can set HasChanges, so it is cleared for a
            // fresh connection.
            HasChanges = false;
            ShowSlope = false;
            ShowElevation = false;
        }
        public override List<IAcadObjectId> GetObjectIdsToHighlight()
        {
            return Branches.SelectMany(b => b.Links.Select(x => x.CurveObjId)).Where(o => ServiceConnectionService.IsObjectIdValid(o)).Distinct().ToList();
        }

        public override void UpdateServiceConnection(bool checkForMain)
        {
            ServiceConnectionService.UpdateServiceConnection(this, checkForMain);
            NotifyPropertyChanged("Conflicts");
            HasChanges = false;
            WriteUpdateMessage();
        }
    }
}
