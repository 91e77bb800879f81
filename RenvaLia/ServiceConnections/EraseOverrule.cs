/*
 * Intercepts the erasing of entities that carry service connection xdata and asks the user once
 * whether the related service connections should be deleted. Each answer is stored per connection
 * Guid: a yes lets the erase go through, and a no throws NotApplicable to veto it. Sources that
 * CopyOverrule just cloned, and any erase made while an EraseOverruleLock is held, go through
 * without a prompt. ProcessErase later deletes every connection answered with yes and clears the
 * answers. EraseOverruleLock is a counted lock, so nested GetLock scopes keep the prompt
 * suppressed until the outermost scope is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using RenvaLia.Command;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Utilities;

using ObroTia;
using ObroTia.Alias;

using SCSettings.Enums;

namespace RenvaLia.ServiceConnections
{
    public class EraseOverrule : ObjectOverrule
    {
        private static EraseOverrule EraseRule = null;
        /// <summary>
        /// Item1 holds the yes or no answer for the connection, and Item2 its type, which
        /// ProcessErase passes on to the delete.
        /// </summary>
        public static Dictionary<Guid, (bool, ServiceConnectionType)> PromptedServiceConnectionIds { get; set; } = new Dictionary<Guid, (bool, ServiceConnectionType)>();
        /// <summary>
        /// When false, no dialog is shown and ShouldErase serves as the answer for every connection
        /// not yet recorded.
        /// </summary>
        public static bool AskForErase { get; set; }
        public static bool ShouldErase { get; set; }
        /// <summary>
        /// Set means no EraseOverruleLock is held; it starts set.
        /// </summary>
        internal static readonly ManualResetEventSlim _lockEvent = new ManualResetEventSlim(initialState: true);
        public static List<Autodesk.AutoCAD.DatabaseServices.ObjectId> DeepClonedObjIds { get; set; } = new List<ObjectId>();
        public override void Erase(Autodesk.AutoCAD.DatabaseServices.DBObject dbObject, bool erasing)
        {
            // During undo the method returns without prompting and without calling base.Erase.
            if (dbObject.IsUndoing) return;
            //deepclones are not erased, so we don't need to process them
            if (DeepClonedObjIds.Contains(dbObject.ObjectId))
            {
                // RemoveAll drops every copy of the id, so a source cloned twice is exempt only
                // for its first erase.
                DeepClonedObjIds.RemoveAll(x => x == dbObject.ObjectId);
                TryProcessErase(dbObject, erasing, false, true);
                return;
            }
            //operations are running that shouldn't ask to confirm the deletion
            if (!_lockEvent.IsSet)
            {
                TryProcessErase(dbObject, erasing, false, true);
                return;
            }
            //process erase
            var serviceConnId = Guid.Empty;
            var isCollection = false;
            // Objects that are not entities are erased with no service connection handling.
            if (!(dbObject is Entity ent))
            {
                base.Erase(dbObject, erasing);
                return;
            }
            ent.TryGetServiceConnectionId(out serviceConnId, out isCollection, out ServiceConnectionType servConnType);
            if (PromptedServiceConnectionIds.TryGetValue(serviceConnId, out var value))
            {
                // With askForErase false, TryProcessErase either erases and returns true, or
                // throws when the stored answer was no.
                var erase = TryProcessErase(dbObject, erasing, false, value.Item1);
                if (erase)
                {
                    return;
                }
            }
            else
            {
                if (!AskForErase)
                {
                    // The answer is recorded even without a prompt, so ProcessErase still deletes
                    // the connection when ShouldErase is true.
                    PromptedServiceConnectionIds[serviceConnId] = (ShouldErase, servConnType);
                    TryProcessErase(dbObject, erasing, AskForErase, ShouldErase);
                    return;
                }
                else
                {
                    //already yes
                    if (PromptedServiceConnectionIds.Where(x => x.Value.Item1).Any())
                    {
                        PromptedServiceConnectionIds[serviceConnId] = (true, servConnType);
                        TryProcessErase(dbObject, erasing, false, true);
                        return;
                    }
                    // they have already said no
                    else if (PromptedServiceConnectionIds.Where(x => !x.Value.Item1).Any())
                    {
                        PromptedServiceConnectionIds[serviceConnId] = (false, servConnType);
                        TryProcessErase(dbObject, erasing, false, false);
                        return;
                    }
                }
            }
            // The message shows the DXF name of the class of the object being erased.
            ShouldErase = Utils.ShowTaskDialogYesNo(null, UIStringsAlias.ServiceConnection, string.Format(UIStringsAlias.DeletingThisService, dbObject.ObjectId.ObjectClass.DxfName), UIStringsAlias.DoYouWantToProceed, false);
            PromptedServiceConnectionIds[serviceConnId] = (ShouldErase, servConnType);
            TryProcessErase(dbObject, erasing, false, ShouldErase);
        }

        private bool TryProcessErase(Autodesk.AutoCAD.DatabaseServices.DBObject dbObject, bool erasing, bool askForErase, bool shouldErase)
        {
            //not ask to erase, should delete
            if (askForErase == false && shouldErase)
            {
                // Only this path calls the real erase.
                base.Erase(dbObject, erasing);
                return true;
            }
            else if (askForErase == false && shouldErase == false)
            {
                // The exception propagates out of Erase, so the erase of this object does not go
                // through.
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            }
            return false;
        }

        public static void ProcessErase()
        {
            // When there is no yes answer, the stored answers are only cleared.
            if (PromptedServiceConnectionIds.Where(p => p.Value.Item1).Any() == false)
            {
                PromptedServiceConnectionIds.Clear();
                return;
            }
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                // Only connections answered with yes are passed on, each as its Guid paired with
                // its type.
                Command.ServiceConnections.DeleteServiceConnections(PromptedServiceConnectionIds.Where(x => x.Value.Item1).Select(x => (x.Key, x.Value.Item2)));
            }
            PromptedServiceConnectionIds.Clear();
        }

        public static void AddOverrule()
        {
            // Repeated calls do nothing; the first call resets all prompt state and turns
            // prompting on.
            if (EraseRule == null)
            {
                AskForErase = true;
                DeepClonedObjIds = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
                PromptedServiceConnectionIds = new Dictionary<Guid, (bool, ServiceConnectionType)>();
                EraseRule = new EraseOverrule();
                Overrule.AddOverrule(Autodesk.AutoCAD.DatabaseServices.Entity.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)), EraseRule, true);
                Overrule.Overruling = true;
                EraseRule.SetXDataFilter("MelmevexServiceConnections");
            }
        }
        public static EraseOverruleLock GetLock()
        {
            // Prompts stay off until the returned lock is disposed, so callers wrap it in a using
            // block.
            return new EraseOverruleLock();
        }
    }
    public class EraseOverruleLock : IDisposable
    {
        static readonly object _lockObj = new object();
        /// <summary>
        /// The count is static, so every lock instance shares it, and _lockObj guards it.
        /// </summary>
        static int _lockCount = 0;
        public EraseOverruleLock()
        {
            lock (_lockObj)
            {
                if (_lockCount == 0)
                {
                    // Only the first of the nested locks resets the event.
                    EraseOverrule._lockEvent.Reset();
                }
                ++_lockCount;
            }
        }
        public void Dispose()
        {
            lock (_lockObj)
            {
                --_lockCount;
                if (_lockCount == 0)
                {
                    // Only disposing the last outstanding lock sets the event again, which turns
                    // prompting back on.
                    EraseOverrule._lockEvent.Set();
                }
            }
        }
    }
}
