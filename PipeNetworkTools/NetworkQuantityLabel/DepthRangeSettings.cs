/*
 * Defines depth bands and a settings object that holds separate band lists for pipes and
 * structures plus a sample frequency, and copies that object to and from the active drawing.
 * Saving walks a chain of three nested named dictionaries under the drawing's named-objects
 * dictionary and creates any level that is missing. It then empties the innermost dictionary and
 * writes one Xrecord for the frequency and one Xrecord per range. Loading walks the same chain and
 * rebuilds the ranges by matching text prefixes, so the label, "Min" and "Max" formats written on
 * save must stay in step with what load parses. The classes are also set up for XmlSerializer,
 * with ID, Min and Max as attributes and each list as an array of DepthRange elements.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using FlexLicense;
using System.Xml.Serialization;


namespace PipeNetworkTools.NetworkQuantityLabel
{
    /// <summary>
    /// A band of depths between Min and Max. ID becomes part of the band's record key when saved.
    /// CompareTo orders bands by Min alone.
    /// </summary>
    [Serializable]
    public class DepthRange : IComparable<DepthRange>
    {
        private double _rangeMin;
        private double _rangeMax;
        /// <summary>
        /// Set only by the string constructor, and only when the maximum text does not parse as a
        /// number.
        /// </summary>
        private string _originalMaxString;
        private int _id;
        /// <summary>
        /// XmlSerializer needs a parameterless constructor, and it fills the properties afterwards.
        /// </summary>
        public DepthRange() { }

        /// <summary>
        /// Stores the values as given, with no check that min is at most max.
        /// </summary>
        public DepthRange(int id, double min, double max )
        {
          
            _id = id;
            _rangeMin = min;
            _rangeMax = max;
        }

        /// <summary>
        /// The ID keeps its default of 0.
        /// </summary>
        public DepthRange(double min, double max)
        {
            _rangeMin = min;
            _rangeMax = max;
        }
        /// <summary>
        /// Each bound that fails double.TryParse becomes an open end: min becomes −∞ and max
        /// becomes +∞. For example, ("6", "abc") gives a band from 6 to +∞, and ("abc", "3") gives
        /// a band with min −∞, which ToString shows as "Above Surface".
        /// </summary>
        public DepthRange(string min, string max)
        {
            double a;
            if (double.TryParse(min, out a))
            {
                // TryParse has already accepted this text, so this second parse with the same
                // culture succeeds.
                _rangeMin = Convert.ToDouble(min);
            }
            else
            {
                _rangeMin = double.NegativeInfinity;
            }

            if (double.TryParse(max, out a))
            {
                _rangeMax = Convert.ToDouble(max);
            }
            else
            {
                // Store original string value of a non-numeric maximum
                _originalMaxString = max;
                _rangeMax = double.PositiveInfinity;
            }
        }
        [XmlAttribute]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlAttribute]
        public double Min
        {
            get { return _rangeMin; }
            set { _rangeMin = value; }
        }

        [XmlAttribute]
        public double Max
        {
            get { return _rangeMax; }
            set { _rangeMax = value; }
        }

        /// <summary>
        /// Calculated from the bounds, so it is not serialized. It is infinite when either end is
        /// open; for example, 12 to +∞ gives +∞.
        /// </summary>
        [XmlIgnore]
        public double Range
        {
            get { return this.Max - this.Min; }
        }

        /// <summary>
        /// The order of the checks matters. A +∞ max is tested first, so a band from −∞ to +∞
        /// prints its min followed by " to ∞" instead of "Above Surface". "No Surface" needs Min +∞
        /// and Max −∞. Finite bounds print in the current culture, so 3 to 6 gives "3 to 6".
        /// </summary>
        public String ToString()
        {
            if(_rangeMax == double.PositiveInfinity)
            {
                return _rangeMin.ToString() + " to ∞";
            }
            else if(double.IsNegativeInfinity(_rangeMin))
            {
                return "Above Surface";
            }
            else if (double.IsPositiveInfinity(_rangeMin) && double.IsNegativeInfinity(_rangeMax))
            {
                return "No Surface";
            }
            else
            {
                return _rangeMin.ToString() + " to " + _rangeMax.ToString();
            }
        }
        /// <summary>
        /// The band is open at Min and closed at Max, that is (Min, Max]. For the band 3 to 6: 3
        /// gives false, 4.5 gives true and 6 gives true. With the default contiguous bands, a
        /// boundary depth of 3 therefore falls in band 0–3, not in band 3–6. NaN matches no branch
        /// and gives false.
        /// </summary>
        public Boolean IsWithinRange(double depth)
        {
            Boolean result = false;

            if (depth < _rangeMax && depth > _rangeMin)
            {
                    result = true;
            }
            else if (depth == _rangeMax)
            {
                result = true;
            }
            else if (depth == _rangeMin)
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Only Min is compared, so List.Sort orders bands by their lower bound. Two bands with the
        /// same Min compare as equal whatever their Max. other must not be null.
        /// </summary>
        public int CompareTo(DepthRange other)
        {
            if (other.Min == this._rangeMin)
            {
                return 0;
            }
            else if (other.Min < this._rangeMin)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        // operator overloading for equivalence
        public static bool operator ==(DepthRange dd1, DepthRange dd2)
        {
            // Equality is decided by Min and Max only, and ID is ignored, so bands 0–3 with IDs 0
            // and 5 are equal. Both operands are read directly.
            if ((dd1.Min == dd2.Min) && (dd1.Max == dd2.Max))
            {
                return true;
            }
            return false;
        }
        // operator overloading for inequivalence
        public static bool operator !=(DepthRange dd1, DepthRange dd2)
        {
            // The one case handled before the bounds are compared is a non-null left operand with
            // a null right operand, which is treated as unequal.
            if(!(dd1 is null) && dd2 is null)
            {
                return true;
            }
            if ((dd1.Min == dd2.Min) && (dd1.Max == dd2.Max))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// XML root holding the two band lists and the sample frequency that the drawing methods read
    /// and write.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class DepthRangeSettings
    {
        /// <summary>
        /// Both lists start null and are created by their getters, so the getters never return
        /// null, even after a setter has assigned null.
        /// </summary>
        List<DepthRange> _structureRanges = null;
        List<DepthRange> _pipeRanges = null;

        [XmlArray]
        [XmlArrayItem("DepthRange")]
        public List<DepthRange> StructureRanges
        {
            get
            {
                if (_structureRanges == null)
                {
                    _structureRanges = new List<DepthRange>();
                }
                return _structureRanges;
            }
            set { _structureRanges = value; }
        }
        [XmlArray]
        [XmlArrayItem("DepthRange")]
        public List<DepthRange> PipeRanges
        {
            get
            {
                if (_pipeRanges == null)
                {
                    _pipeRanges = new List<DepthRange>();
                }
                return _pipeRanges;
            }
            set { _pipeRanges = value; }
        }


        /// <summary>
        /// Defaults to 1. It is stored in the drawing under the key "SF".
        /// </summary>
        [XmlAttribute]
        public Double SampleFrequency { get; set; } = 1;

        // Static method get settings from drawing
        public static DepthRangeSettings GetSettingsFromDrawing(FlexAppData appData)
        {
            // The result starts empty: empty lists and a frequency of 1, not the default bands.
            // That is what the caller gets when there is no active document or any dictionary
            // level is missing. A failure inside one record skips only that record. A failure
            // outside the records ends the read with whatever was collected so far.
            DepthRangeSettings settingsResult = new DepthRangeSettings();


            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                if (doc != null)
                {
                    // Locking the document lets database access run from contexts where AutoCAD
                    // does not lock it automatically, such as a modeless dialog.
                    using (doc.LockDocument())
                    {
                        // This transaction is never committed; it is disposed at the end of the
                        // using block.
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary namedObjectDict = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;


                            // Each level is checked with Contains before GetAt, so a missing level
                            // skips the read rather than throwing.
                            if (namedObjectDict.Contains(rootDictName))
                            {
                                DBDictionary rootDict = tr.GetObject(namedObjectDict.GetAt(rootDictName), OpenMode.ForRead) as DBDictionary;
                                if (rootDict.Contains(dictName))
                                {
                                    DBDictionary network_dictionary = tr.GetObject(rootDict.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
                                    if (network_dictionary.Contains(depthRangeName))
                                    {
                                        DBDictionary networkRecordsDictionary = tr.GetObject(network_dictionary.GetAt(depthRangeName), OpenMode.ForRead) as DBDictionary;

                                        DbDictionaryEnumerator enumerator = networkRecordsDictionary.GetEnumerator();
                                        // The keys are copied out first and each record is then
                                        // fetched by its key.
                                        List<string> fetchedLabels = new List<string>();


                                        // Populate list of entries
                                        while (enumerator.MoveNext())
                                        {
                                            fetchedLabels.Add(enumerator.Current.Key);
                                        }

                                        foreach (string label in fetchedLabels)
                                        {
                                            try
                                            {
                                                ObjectId thisRecordId = networkRecordsDictionary.GetAt(label);
                                                ResultBufferEnumerator thisRecordEnumerator = (tr.GetObject(thisRecordId, OpenMode.ForWrite) as Xrecord).Data.GetEnumerator();
                                                // Defaults used when a record lacks a value: a
                                                // record with no label counts as pipe range 0, and a
                                                // missing bound stays open at −∞ or +∞.
                                                string structurePipe = "PR";
                                                int itemId = 0;
                                                Double min = Double.NegativeInfinity;
                                                Double max = Double.PositiveInfinity;


                                                // Values are recognised by their text prefix, not by
                                                // position or DXF code. "SF" is tested first so the
                                                // frequency record is never taken for a range.
                                                while (thisRecordEnumerator.MoveNext())
                                                {
                                                    var item = thisRecordEnumerator.Current;
                                                    // The value after the "SF" label is the frequency,
                                                    // and reading of this record stops there. If that
                                                    // value does not parse, the frequency keeps its
                                                    // earlier value.
                                                    if (item.Value.ToString().StartsWith("SF"))
                                                    {
                                                        structurePipe = "SF";
                                                        thisRecordEnumerator.MoveNext();
                                                        item = thisRecordEnumerator.Current;
                                                        double a;
                                                        if (!Double.TryParse(item.Value.ToString(), out a))
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            settingsResult.SampleFrequency = a;
                                                            break;
                                                        }

                                                    }
                                                    // Probably depth label data
                                                    else if (item.Value.ToString().StartsWith("SR") || item.Value.ToString().StartsWith("PR"))
                                                    {
                                                        // For example, "PR2" gives the kind "PR" and ID 2. A
                                                        // suffix that is not an integer makes Int32.Parse
                                                        // throw, and the catch below drops the whole record.
                                                        structurePipe = item.Value.ToString().Substring(0, 2);

                                                        itemId = Int32.Parse(item.Value.ToString().Substring(2));
                                                    }
                                                    else if (item.Value.ToString().StartsWith("Min"))
                                                    {
                                                        //MinDepth
                                                        min = Double.Parse(item.Value.ToString().Substring(3));
                                                    }
                                                    else if (item.Value.ToString().StartsWith("Max"))
                                                    {
                                                        //MaxDepth
                                                        try
                                                        {
                                                            // Unlike Min, where a parse failure drops the
                                                            // record, a Max that fails to parse falls back to
                                                            // +∞. For example, "Max12" gives 12, while text that
                                                            // does not parse gives an open top.
                                                            max = Double.Parse(item.Value.ToString().Substring(3));
                                                        }
                                                        catch (System.Exception e)
                                                        {
                                                            max = Double.PositiveInfinity;
                                                        }
                                                    }
                                                }
                                                // The frequency record adds no band. Otherwise a
                                                // "PR" kind goes to the pipe list and the only other
                                                // kind that reaches here, "SR", goes to the
                                                // structure list.
                                                if (!structurePipe.StartsWith("SF"))
                                                {
                                                    // Bands are added in the order the dictionary
                                                    // enumerates its keys, not sorted by depth.
                                                    DepthRange thisDepthRange = new DepthRange(itemId, min, max);
                                                    if (structurePipe == "PR")
                                                    {
                                                        settingsResult.PipeRanges.Add(thisDepthRange);
                                                    }
                                                    else
                                                    {
                                                        settingsResult.StructureRanges.Add(thisDepthRange);
                                                    }
                                                }
                                            }
                                            catch (System.Exception e)
                                            {

                                            }
                                        }
                                    }

                                }
                            }


                        }
                    }
                }
            }
            catch (System.Exception e)
            {

            }
            return settingsResult;
        }

        // Save settings to drawing method
        public static void SaveDepthSettingsToDrawing(DepthRangeSettings settingsData, FlexAppData appData)
        {
            // With no active document the method does nothing.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                Database db = doc.Database;
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        DBDictionary namedObjectDict = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;

                        DBDictionary rootDict;
                        // Each level is created when missing, otherwise opened for read. A parent
                        // is upgraded to write only when a new child has to be added to it.
                        if (!namedObjectDict.Contains(rootDictName))
                        {
                            rootDict = new DBDictionary();
                            // The named-objects dictionary was opened for read, and SetAt needs
                            // write access.
                            namedObjectDict.UpgradeOpen();
                            namedObjectDict.SetAt(rootDictName, rootDict);
                            // This registers the new dictionary with the transaction so it is
                            // saved when the transaction commits.
                            tr.AddNewlyCreatedDBObject(rootDict, true);
                        }
                        else
                        {
                            rootDict = tr.GetObject(namedObjectDict.GetAt(rootDictName), OpenMode.ForRead) as DBDictionary;
                        }

                        DBDictionary network_dictionary;
                        if (!rootDict.Contains(dictName))
                        {
                            network_dictionary = new DBDictionary();
                            if (!rootDict.IsWriteEnabled)
                            {
                                rootDict.UpgradeOpen();
                            }
                            rootDict.SetAt(dictName, network_dictionary);
                            tr.AddNewlyCreatedDBObject(network_dictionary, true);
                        }
                        else
                        {
                            network_dictionary = tr.GetObject(rootDict.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
                        }

                        DBDictionary depthRangeDict;
                        // Depth ranges dictionary
                        if (!network_dictionary.Contains(depthRangeName))
                        {
                            depthRangeDict = new DBDictionary();
                            if (!network_dictionary.IsWriteEnabled)
                            {
                                network_dictionary.UpgradeOpen();
                            }
                            network_dictionary.SetAt(depthRangeName, depthRangeDict);
                            tr.AddNewlyCreatedDBObject(depthRangeDict, true);
                        }
                        else
                        {
                            // Open for write
                            depthRangeDict = tr.GetObject(network_dictionary.GetAt(depthRangeName), OpenMode.ForWrite) as DBDictionary;
                        }


                        // Clears depth ranges data
                        if (depthRangeDict.Count > 0)
                        {
                            // Entries are collected first, then removed and erased.
                            List<ObjectId> oldRecordIds = new List<ObjectId>();
                            // The IDs are gathered before any removal because changing the
                            // dictionary while its enumerator is active would break the
                            // enumeration.
                            DbDictionaryEnumerator dictionaryEnumerator = depthRangeDict.GetEnumerator();
                            while (dictionaryEnumerator.MoveNext())
                            {
                                DBDictionaryEntry entity = dictionaryEnumerator.Current;
                                oldRecordIds.Add(entity.Value);
                            }
                            foreach (ObjectId oldRecordId in oldRecordIds)
                            {
                                // Remove only detaches the entry from the dictionary. Erase then
                                // marks the Xrecord itself as erased so it does not remain in the
                                // database without an owner.
                                depthRangeDict.Remove(oldRecordId);
                                tr.GetObject(oldRecordId, OpenMode.ForWrite).Erase();
                            }

                        }
                        // Saving replaces everything that was stored before. The frequency goes in
                        // as a text label followed by a real value, and it is the only entry that
                        // is not stored as text.
                        Xrecord newRecord = new Xrecord();
                        string newRecordLabel = "SF";
                        newRecord.Data = new ResultBuffer(new TypedValue(Convert.ToInt32(DxfCode.Text), newRecordLabel),
                                                new TypedValue(Convert.ToInt32(DxfCode.Real), settingsData.SampleFrequency));
                        // Add new record to the appropriate dictionary
                        depthRangeDict.SetAt(newRecordLabel, newRecord);
                        tr.AddNewlyCreatedDBObject(newRecord, true);



                        // Pipe Ranges
                        foreach(DepthRange range in settingsData.PipeRanges)
                        {
                            Xrecord rangeRecord = new Xrecord();
                            // For example, pipe range ID 2 from 6 to 12 is stored under the key
                            // "PR2" with the texts "PR2", "Min6" and "Max12". Two ranges in the
                            // same list with the same ID share a key, so SetAt keeps only the
                            // later one. The "PR" and "SR" prefixes keep pipe and structure keys
                            // apart.
                            string record_label = "PR" + range.ID.ToString();
                            // The bounds are written as text using the current culture's number
                            // format, the same culture the load method parses with.
                            rangeRecord.Data = new ResultBuffer(new TypedValue(Convert.ToInt32(DxfCode.Text), record_label),
                                                    new TypedValue(Convert.ToInt32(DxfCode.Text), "Min"+range.Min.ToString()),
                                                    new TypedValue(Convert.ToInt32(DxfCode.Text), "Max"+range.Max.ToString()));
                            // Add new record to the appropriate dictionary
                            depthRangeDict.SetAt(record_label, rangeRecord);
                            tr.AddNewlyCreatedDBObject(rangeRecord, true);
                        }
                        // Structure Ranges
                        foreach (DepthRange range in settingsData.StructureRanges)
                        {
                            Xrecord rangeRecord = new Xrecord();
                            string record_label = "SR" + range.ID.ToString();
                            rangeRecord.Data = new ResultBuffer(new TypedValue(Convert.ToInt32(DxfCode.Text), record_label),
                                                    new TypedValue(Convert.ToInt32(DxfCode.Text), "Min" + range.Min.ToString()),
                                                    new TypedValue(Convert.ToInt32(DxfCode.Text), "Max" + range.Max.ToString()));
                            // Add new record to the appropriate dictionary
                            depthRangeDict.SetAt(record_label, rangeRecord);
                            tr.AddNewlyCreatedDBObject(rangeRecord, true);
                        }

                        // Without Commit, every creation, removal and write above would be
                        // discarded when the transaction is disposed.
                        tr.Commit();

                    }
                }
            }
        }

        // Return settings with some default values
        static internal DepthRangeSettings CreateDefaultSettings()
        {
            // Both lists get the same four bands, 0–3, 3–6, 6–12 and 12–∞, with IDs 0 to 3. Each
            // list is its own instance, so editing one does not change the other. Adjacent bands
            // share endpoints, and the (Min, Max] rule places a depth of 6 in band 6 only through
            // the 3–6 band.
            DepthRangeSettings settings = new DepthRangeSettings();
            settings.StructureRanges = new List<DepthRange>()
            {
                new DepthRange(0,0,3),
                new DepthRange(1,3,6),
                new DepthRange(2,6,12),
                new DepthRange(3,12, Double.PositiveInfinity)
            };

            settings.PipeRanges = new List<DepthRange>()
            {
                new DepthRange(0,0,3),
                new DepthRange(1,3,6),
                new DepthRange(2,6,12),
                new DepthRange(3,12, Double.PositiveInfinity)
            };
            settings.SampleFrequency = 1;

            return settings;

        }

        /// <summary>
        /// These are the names of the three nested dictionary levels, and both load and save use
        /// them. If any of them changes, ranges already saved in drawings are no longer found.
        /// </summary>
        static string rootDictName = "Melmevex_Apps";
        static string dictName = "Melmevex_NetworkQuantities";
        static string depthRangeName = "DepthRanges";
    }


}
