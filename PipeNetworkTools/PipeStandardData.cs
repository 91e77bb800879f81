/*
 * Describes one catalogue pipe size as a plain serialisable record: an id, its catalogue, integer
 * height and width, a cross-section shape, a unit and a slope, each written as an XML attribute.
 * Every property is a direct get/set over its private field, with no other logic.
 */
using System;
using System.Xml.Serialization;

namespace PipeNetworkTools
{
    [Serializable()]
    public class PipeStandardData
    {
        public enum PipeCrossShape
        {
            Unknown = -1,
            Circular = 0,
            Rectangular = 1,
            Ellipse = 2,
            /// <summary>
            /// Circleular, Circle, Rectangle and Elliptical are aliases for the values 0, 1 and 2,
            /// while Eliptical is its own value 3, so the two similar spellings are different
            /// shapes.
            /// </summary>
            Circleular = Circular, Circle = Circular, Rectangle = Rectangular, Elliptical = Ellipse,
            // Egg-shaped pipes: a catalogue shape of their own.
            Eliptical = 3
        }
        
        public enum MeasUnitType { Inch, Millimeters, Imperial = Inch, inch = Inch, Metric = Millimeters, mm = Millimeters };

        [XmlAttribute]
        public int ID { get { return this.privateID; } set { privateID = value; } }
        private int privateID;

        [XmlAttribute]
        public string Catalog{ get { return privateName; } set { privateName = value; } }
        private string privateName;

        [XmlAttribute]
        public int PipeHeight { get { return privateHeight; } set { privateHeight = value; } }
        private int privateHeight;

        [XmlAttribute]
        public int PipeWidth { get { return privateWidth; } set { privateWidth = value; } }
        private int privateWidth;

        [XmlAttribute]
        public PipeCrossShape PipeShape { get { return this.privateShape; } set { privateShape = value; } }
        /// <summary>
        /// An unset shape is Circular (0), not Unknown, and an unset Unit is Inch (0).
        /// </summary>
        private PipeCrossShape privateShape;

        [XmlAttribute]
        public MeasUnitType Unit { get { return privateUnit; } set { privateUnit = value; } }
        private MeasUnitType privateUnit;

        [XmlAttribute]
        public double PipeSlope { get { return this.privateSlope; } set { privateSlope = value; } }
        private double privateSlope;
    }
}
