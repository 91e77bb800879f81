/*
 * Saves and reloads style items in the current drawing as Xrecords under the named objects
 * dictionary. SaveToDrawing finds or creates the chain of dictionaries down to the one for a
 * collection key and erases every record in it. It then writes one Xrecord per item, named by the
 * item's Name, using either the item's own ToXRecord method or one Name=value string per
 * DataSerialize property. ReadFromDrawing walks the same tree and keeps only entries whose names
 * match CollectibleKeys. It splits each string back into name/value pairs and hands them to
 * ConvertXrecordDataToCollectible. Both methods work under a document lock, with undo recording
 * turned off, inside an open-close transaction.
 */
using LorroRen.Interfaces.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;

namespace CysaVia
{
    /// <summary>
    /// Base for style collections stored in the drawing under the named objects dictionary, as
    /// Melmevex_Apps, then Melmevex_PipeNetworkTools, then one dictionary per collection key holding
    /// one Xrecord per item.
    /// </summary>
    public abstract class PnptStyleCollectionBase : CollectionBase
    {
        /// <summary>
        /// Keys for collections within the Pnpt objects
        /// </summary>
        public override List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>()
        {
            new KeyValuePair<string, Type>("MelmevexCrossings", typeof(LorroRen.Interfaces.IPipeCrossing)),
            new KeyValuePair<string, Type>("Melmevex_PipeCrossingLabelExpressions", typeof(LorroRen.Interfaces.Labels.IExpression))
        };

        protected PnptStyleCollectionBase() : base() { /*EMPTY*/ }

        protected PnptStyleCollectionBase(string keyName) : base(keyName) { /*EMPTY*/ }

        /// <summary>
        /// Rewrites the records of one collection in the current drawing. The dictionary named
        /// keyName is found or created under Melmevex_Apps and Melmevex_PipeNetworkTools, emptied,
        /// then refilled with one Xrecord per item keyed by item.Name. Nothing happens when no
        /// document is current. The string format written here is what ReadFromDrawing parses, so
        /// the two must change together.
        /// </summary>
        protected override void SaveToDrawing<T>(List<T> allCollectibles, string keyName)
        {
            var doc = AcAp.DocumentManager.CurrentDocument;
            if (doc != null)
            {
                var db = doc.Database;
                // Undo recording stays off for the whole write so the dictionary changes do not
                // land on the undo stack; it is switched back on after the lock has been released
                // at the end of the method.
                db.DisableUndoRecording(true);
                // The document lock is held for the whole transaction and released by the using
                // block even when an exception escapes.
                using (doc.LockDocument())
                {
                    try
                    {
                        // Every object below is opened through this open-close transaction;
                        // changes are kept only if Commit is reached, and disposing the
                        // transaction without Commit discards them.
                        using (var appTransaction = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            Autodesk.AutoCAD.DatabaseServices.DBDictionary rootDict = null;
                            // Opened for read only; it is upgraded to write just when the root
                            // dictionary has to be added.
                            var namedObjectsDictionary = appTransaction.GetObject(db.NamedObjectsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                            try
                            {
                                if (namedObjectsDictionary.Contains("Melmevex_Apps"))
                                {
                                    rootDict = appTransaction.GetObject(namedObjectsDictionary.GetAt("Melmevex_Apps"), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                }
                                else
                                {
                                    // First save into this drawing: the root is created, attached
                                    // to its owner with SetAt, then registered with the
                                    // transaction.
                                    rootDict = new Autodesk.AutoCAD.DatabaseServices.DBDictionary();

                                    namedObjectsDictionary.UpgradeOpen();
                                    namedObjectsDictionary.SetAt("Melmevex_Apps", rootDict);

                                    appTransaction.AddNewlyCreatedDBObject(rootDict, true);
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception exx)
                            {
                                // One specific runtime error status from the lookup is handled by
                                // creating and attaching a new root, as in the branch above; any
                                // other runtime error leaves rootDict null, so the block below is
                                // skipped and the transaction still commits.
                                if (exx.ErrorStatus == (PErrorStatus)81)
                                {
                                    rootDict = new Autodesk.AutoCAD.DatabaseServices.DBDictionary();

                                    namedObjectsDictionary.UpgradeOpen();
                                    namedObjectsDictionary.SetAt("Melmevex_Apps", rootDict);

                                    appTransaction.AddNewlyCreatedDBObject(rootDict, true);
                                }
                            }

                            if (rootDict != null)
                            {
                                Autodesk.AutoCAD.DatabaseServices.DBDictionary subAppDict;
                                if (rootDict.Contains("Melmevex_PipeNetworkTools"))
                                {
                                    subAppDict = appTransaction.GetObject(rootDict.GetAt("Melmevex_PipeNetworkTools"), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                }
                                else
                                {
                                    subAppDict = new Autodesk.AutoCAD.DatabaseServices.DBDictionary();

                                    // rootDict is already open for write when it was fetched
                                    // ForWrite or just created, so it is upgraded only when that
                                    // is not the case.
                                    if (!rootDict.IsWriteEnabled)
                                    {
                                        rootDict.UpgradeOpen();
                                    }
                                    rootDict.SetAt("Melmevex_PipeNetworkTools", subAppDict);

                                    appTransaction.AddNewlyCreatedDBObject(subAppDict, true);
                                }

                                if (subAppDict != null)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.DBDictionary colTypeDict = null;
                                    // The dictionary named keyName holds this collection's
                                    // records; it is created the first time a collection with that
                                    // key is saved.
                                    if (subAppDict.Contains(keyName))
                                    {
                                        colTypeDict = appTransaction.GetObject(subAppDict.GetAt(keyName), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                    }
                                    else
                                    {
                                        if (!subAppDict.IsWriteEnabled)
                                        {
                                            try
                                            {
                                                subAppDict.UpgradeOpen();
                                            }
                                            catch (Exception ex) 
                                            {
                                                // When upgrading fails, the same dictionary is
                                                // reopened for write by its ObjectId through the
                                                // transaction instead.
                                                var objId = subAppDict.ObjectId;
                                                subAppDict = appTransaction.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                            }
                                        }
                                        try
                                        {
                                            colTypeDict = new Autodesk.AutoCAD.DatabaseServices.DBDictionary();

                                            subAppDict.SetAt(keyName, colTypeDict);

                                            appTransaction.AddNewlyCreatedDBObject(colTypeDict, true);
                                        }
                                        catch (Exception ex) { }
                                    }
                                    //Erase all data xrecords in colTypeDictionary
                                    var xrecIds = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
                                    // Entry ids are copied into a list first because removing
                                    // entries from a DBDictionary while enumerating it would
                                    // disturb the enumerator. The whole collection is rewritten,
                                    // so every old record goes, including those for items no
                                    // longer in allCollectibles.
                                    var appDictEnumerator = colTypeDict.GetEnumerator();
                                    while (appDictEnumerator.MoveNext())
                                    {
                                        xrecIds.Add(appDictEnumerator.Current.Value);
                                    }
                                    foreach (var xrecId in xrecIds)
                                    {
                                        var xrec = appTransaction.GetObject(xrecId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Xrecord;
                                        // Each entry is detached from the dictionary before its
                                        // record is erased, so no name is left pointing at an
                                        // erased record.
                                        colTypeDict.Remove(xrec.ObjectId);
                                        xrec.Erase();
                                    }
                                    // Each item becomes one Xrecord; an empty allCollectibles
                                    // leaves the dictionary empty and still commits.
                                    foreach (var item in allCollectibles)
                                    {
                                        // Default record, replaced below when the item supplies
                                        // its own ToXRecord.
                                        Autodesk.AutoCAD.DatabaseServices.Xrecord xrec = new Autodesk.AutoCAD.DatabaseServices.Xrecord();

                                        //Serialize class using ToXRecord or DataSerializeAttribute
                                        try
                                        {
                                            // An item type with a public ToXRecord method
                                            // serializes itself; otherwise only the properties
                                            // marked with DataSerializeAttribute are written.
                                            if(item.GetType().GetMethod("ToXRecord") != null)
                                            {
                                                Type itemType = item.GetType();

                                                // dynamic binds ToXRecord against the item's
                                                // run-time type, so the method does not need to be
                                                // declared on T or on an interface.
                                                dynamic convertedCrossing = Convert.ChangeType(item, itemType);

                                                // Dynamically invoke the method
                                                xrec = (Autodesk.AutoCAD.DatabaseServices.Xrecord)convertedCrossing.ToXRecord();
                                            }
                                            else
                                            {
                                                // Only properties carrying DataSerializeAttribute
                                                // are written, one ASCII string per property, in the
                                                // order reflection returns them.
                                                var propList = new List<System.Reflection.PropertyInfo>(item.GetType().GetProperties().Where(x => x.GetCustomAttributes().OfType<DataSerializeAttribute>().Any()));
                                                if(keyName == "MelmevexCrossingLabels")
                                                {
                                                    System.Diagnostics.Debugger.Break();
                                                }
                                                foreach (var prop in propList)
                                                {
                                                    // Each string has the form Name=value, for example
                                                    // Width=2.5; ReadFromDrawing splits at the first
                                                    // equals sign to recover the pair.
                                                    string result = prop.Name + "=";
                                                    var value = prop.GetValue(item, null);
                                                    // List values are written as one bracketed group per
                                                    // element, each holding (SubName:value) pairs for
                                                    // that element's marked, non-null properties, with
                                                    // groups joined by semicolons. For example, two
                                                    // elements give Points=[(X:1)(Y:2)];[(X:3)]. An
                                                    // empty list gives just Points=.
                                                    if (value is IList)
                                                    {
                                                        foreach (var subItem in (IList)value)
                                                        {
                                                            result += "[";
                                                            var subPropList = new List<System.Reflection.PropertyInfo>(subItem.GetType().GetProperties().Where(x => x.GetCustomAttributes().OfType<DataSerializeAttribute>().Any()));
                                                            foreach (var subProp in subPropList)
                                                            {
                                                                var subValue = subProp.GetValue(subItem, null);
                                                                if (subValue != null)
                                                                {
                                                                    result += "(" + subProp.Name + ":" + subValue?.ToString() + ")";
                                                                }
                                                            }
                                                            result += "];";
                                                        }
                                                        // Every group ends with ';', so the trailing one is
                                                        // trimmed while the separators between groups stay.
                                                        if (result.EndsWith(";"))
                                                        {
                                                            result = result.TrimEnd(';');
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Scalar values use ToString; a null value is stored
                                                        // as Name= with nothing after it.
                                                        result += value?.ToString();
                                                    }
                                                    var buff = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer();
                                                    // Each property goes into its own ResultBuffer
                                                    // holding a single ExtendedDataAsciiString value,
                                                    // appended to the record in turn.
                                                    buff.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataAsciiString, result));
                                                    xrec.Append(buff);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                        // All old records were erased above, so a name already
                                        // present here means an earlier item in allCollectibles
                                        // had the same Name; the later item's record takes over
                                        // that entry.
                                        if (colTypeDict.Contains(item.Name))
                                        {
                                            colTypeDict.Remove(item.Name);
                                            colTypeDict.SetAt(item.Name, xrec);
                                        }
                                        else
                                        {
                                            colTypeDict.SetAt(item.Name, xrec);
                                        }
                                        // The record is registered with the transaction after
                                        // SetAt has given it an owner, in the same order used for
                                        // the dictionaries above.
                                        appTransaction.AddNewlyCreatedDBObject(xrec, true);
                                    }
                                }
                            }
                            // Commit keeps the whole rewrite at once; an exception that reaches
                            // the outer catch skips it, and disposing the transaction then
                            // discards the partial rewrite.
                            appTransaction.Commit();
                        }
                    }
                    catch (Exception ex) { /*EMPTY*/ }
                }
                db.DisableUndoRecording(false);
            }
        }

        /// <summary>
        /// Collects items from every sub-application dictionary under Melmevex_Apps whose entry
        /// names match CollectibleKeys. Returns an empty list when there is no document or when
        /// anything fails.
        /// </summary>
        protected override List<ICollectible> ReadFromDrawing()
        {
            // Filled in place while reading, so the outer catch returns whatever was added before
            // an exception.
            var listOfCollectibles = new List<ICollectible>();
            var doc = AcAp.DocumentManager.CurrentDocument;
            if (doc != null)
            {
                var db = doc.Database;
                // Undo recording is paused the same way as in SaveToDrawing and restored before
                // returning.
                db.DisableUndoRecording(true);
                using (doc.LockDocument())
                {
                    try
                    {
                        // Same open-close transaction pattern as SaveToDrawing; apart from a root
                        // created below, objects are only opened for read here.
                        using (var appTransaction = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            Autodesk.AutoCAD.DatabaseServices.DBDictionary rootDict = null;
                            var namedObjectsDictionary = appTransaction.GetObject(db.NamedObjectsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                            if (namedObjectsDictionary.Contains("Melmevex_Apps"))
                            {
                                try
                                {
                                    // If opening through the transaction throws, a second attempt
                                    // opens the same id through ObjectId.GetObject; if that fails
                                    // too, rootDict stays null and nothing is read.
                                    rootDict = appTransaction.GetObject(namedObjectsDictionary.GetAt("Melmevex_Apps"), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        rootDict = namedObjectsDictionary.GetAt("Melmevex_Apps").GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                                    }
                                    catch (Exception ex2) { }
                                }
                            }
                            else
                            {
                                // A drawing without the root gets an empty one, so the loop below
                                // finds no entries and the result is empty.
                                rootDict = new Autodesk.AutoCAD.DatabaseServices.DBDictionary();

                                namedObjectsDictionary.UpgradeOpen();
                                namedObjectsDictionary.SetAt("Melmevex_Apps", rootDict);

                                appTransaction.AddNewlyCreatedDBObject(rootDict, true);
                            }

                            if (rootDict != null)
                            {
                                var subAppDictEnumerator = rootDict.GetEnumerator();
                                while (subAppDictEnumerator.MoveNext())
                                {
                                    // Each entry under the root is opened as one application's
                                    // dictionary; its own entries are the collection dictionaries
                                    // checked against CollectibleKeys.
                                    var subAppDict = appTransaction.GetObject(subAppDictEnumerator.Value, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                                    var appDictContentEnumerator = subAppDict.GetEnumerator();
                                    while (appDictContentEnumerator.MoveNext())
                                    {
                                        // FirstOrDefault on a list of KeyValuePair structs yields
                                        // a default pair with a null Key when no name matches,
                                        // which is why the match is tested with IsNullOrEmpty
                                        // rather than a null check.
                                        var contentKeyPair = CollectibleKeys.Where(x => x.Key == appDictContentEnumerator.Current.Key).FirstOrDefault();
                                        if(!string.IsNullOrEmpty(contentKeyPair.Key))
                                        {
                                            // A matching entry is one collection dictionary, whose
                                            // values are expected to be Xrecords, one per item.
                                            var colTypeDictEnumerator = ( appTransaction.GetObject(appDictContentEnumerator.Value, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary).GetEnumerator();
                                            while (colTypeDictEnumerator.MoveNext())
                                            {
                                                var xrec = appTransaction.GetObject(colTypeDictEnumerator.Value, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Xrecord;
                                                // Entries that are not Xrecords come back null from
                                                // the as-cast and are skipped.
                                                if (xrec != null)
                                                {
                                                    if (contentKeyPair.Key == "Melmevex_PipeCrossingLabelStyles")
                                                    {
                                                        // Records under this key go whole to the
                                                        // CrossingLabelStyle constructor instead of through
                                                        // the string parsing below.
                                                        var crossingLabelStyle = new BelteRix.CrossingLabelStyle(xrec);
                                                        listOfCollectibles.Add(crossingLabelStyle);
                                                    }
                                                    else
                                                    {
                                                        var dataToConvert = new List<KeyValuePair<string, object>>();

                                                        var xrecEnumerator = xrec.GetEnumerator();
                                                        while (xrecEnumerator.MoveNext())
                                                        {
                                                            // Each value is expected in the Name=value form
                                                            // written by SaveToDrawing.
                                                            var line = xrecEnumerator.Current.Value.ToString();
                                                            var splittedLine = line.Split('=');
                                                            // More than two parts means the value itself
                                                            // contains '=', so everything after the first '=' is
                                                            // kept: Expr=a=b gives key Expr and value a=b. With
                                                            // exactly two parts, Width=2.5 gives Width and 2.5,
                                                            // and Width= gives Width and an empty string.
                                                            if (splittedLine.Length > 2)
                                                            {
                                                                dataToConvert.Add(new KeyValuePair<string, object>(splittedLine[0], line.Remove(0, splittedLine[0].Length + 1)));
                                                            }
                                                            else
                                                            {
                                                                dataToConvert.Add(new KeyValuePair<string, object>(splittedLine[0], splittedLine[1]));
                                                            }
                                                        }

                                                        // The pairs, in record order, go with the matched
                                                        // key and its item type to
                                                        // ConvertXrecordDataToCollectible; a null result is
                                                        // dropped.
                                                        var convertedCollectible = ConvertXrecordDataToCollectible(dataToConvert, contentKeyPair);
                                                        if (convertedCollectible != null)
                                                        {
                                                            listOfCollectibles.Add(convertedCollectible);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) { /*EMPTY*/ }
                }
                db.DisableUndoRecording(false);
            }
            return listOfCollectibles;
        }

        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair)
        {
            var keyName = contentKeyPair.Key;
            return new CollectibleBase();
        }
    }
}
