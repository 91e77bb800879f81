/*
 * Three collections of the plug-in objects stored in a drawing: crossings, crossing tables and
 * label expressions. Each one passes its CollectionKeys key to the shared base, lists that same
 * key with its item type, and turns the name/value pairs of one Xrecord into an item of that type.
 * The expressions collection also adds a default expression when it finds none.
 */
using CysaVia;
using LorroRen.Interfaces.Collections;
using PipeNetworkToolsCore.Objects.Labels;
using Settings.Enums;
using System;
using System.Collections.Generic;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// The pipe crossings of the drawing, one Xrecord each under "MelmevexCrossings".
    /// </summary>
    public class CrossingsCollection : PnptStyleCollectionBase
    {
        /// <summary>
        /// A new list is built on each read; its single pair ties the collection key to the type
        /// its items are made as.
        /// </summary>
        public override List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>
        {
            new KeyValuePair<string, Type>(CollectionKeys.PipeCrossingsKey, typeof(PipeCrossing))
        };

        public CrossingsCollection() : base(CollectionKeys.PipeCrossingsKey) { }

        /// <summary>
        /// contentKeyPair goes unused because only one key is listed.
        /// </summary>
        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair)
        {
            return new PipeCrossing(data);
        }
    }

    /// <summary>
    /// The crossing tables of the drawing, one Xrecord each under "Melmevex_PipeCrossingTables".
    /// </summary>
    public class CrossingTablesCollection : PnptStyleCollectionBase
    {
        public override List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>
        {
            new KeyValuePair<string, Type>(CollectionKeys.PipeCrossingTablesKey, typeof(PipeCrossingTable))
        };

        public CrossingTablesCollection() : base(CollectionKeys.PipeCrossingTablesKey) { }

        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair)
        {
            return new PipeCrossingTable(data);
        }
    }

    /// <summary>
    /// The label expressions of the drawing under "Melmevex_PipeCrossingLabelExpressions"; a
    /// drawing without any gets the one the default label styles name.
    /// </summary>
    public class ExpressionsCollection : PnptStyleCollectionBase
    {
        public override List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>
        {
            new KeyValuePair<string, Type>(CollectionKeys.PipeCrossingLabelExpressionsKey, typeof(Expression))
        };

        /// <summary>
        /// Count is read after the base constructor has run, so a drawing that already holds
        /// expressions keeps them as they are.
        /// </summary>
        public ExpressionsCollection() : base(CollectionKeys.PipeCrossingLabelExpressionsKey)
        {
            if (Count == 0)
            {
                // For a Separation Distance of 2.5 the expression gives (2.5 % 1) * 12 = 0.5 * 12
                // = 6.
                Add(new Expression { ID = 1, Name = "SeparationDecimalAsInches", ExpressionString = "({Separation Distance} % 1) * 12" });
            }
        }

        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair)
        {
            return new Expression(data);
        }
    }
}
