// Stand-in for the CAD host's civil extension (Autodesk.Civil.ApplicationServices): the civil view of a drawing.
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument =>
            CivilDocument.GetCivilDocument(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database ?? HostApplicationServices.WorkingDatabase);
    }

    public sealed class CivilDocument
    {
        static readonly ConditionalWeakTable<Database, CivilDocument> documents = new ConditionalWeakTable<Database, CivilDocument>();
        readonly Database db;
        CivilDocument(Database db) { this.db = db; Settings = new SettingsRoot(db); Styles = new StylesRoot(db); }

        public static CivilDocument GetCivilDocument(Database db) => db == null ? null : documents.GetValue(db, d => new CivilDocument(d));

        internal Database Database => db;
        public SettingsRoot Settings { get; }
        public StylesRoot Styles { get; }

        internal ObjectIdCollection IdsOf<T>() where T : DBObject =>
            new ObjectIdCollection(db.Objects.OfType<T>().Where(o => !o.IsErased).OrderBy(o => o.Handle.Value).Select(o => o.ObjectId).ToArray());

        public ObjectIdCollection GetPipeNetworkIds() => IdsOf<Network>();
        public ObjectIdCollection GetAlignmentIds() => IdsOf<Alignment>();
        public ObjectIdCollection GetSurfaceIds() => IdsOf<Surface>();
        public ObjectIdCollection GetSiteIds() => IdsOf<Site>();
    }
}
