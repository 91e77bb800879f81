/*
 * XML-serializable label standard data for XmlSerializer: a LabelStandards root element holding a
 * list of LabelStandard entries, each storing its values as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PipeNetworkTools.Objects
{
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class LabelStandards
    {
        private List<LabelStandard> labelStandardField;

        /// <summary>
        /// Each item is written as a repeated LabelStandard element directly under the root, with
        /// no wrapping element. The getter creates an empty list on first read, so the list is
        /// never null.
        /// </summary>
        [XmlElement("LabelStandard")]
        public List<LabelStandard> LabelStandardsArray
        {
            get
            {
                if (this.labelStandardField == null)
                {
                    this.labelStandardField = new List<LabelStandard>();
                }

                return this.labelStandardField;
            }
            set => this.labelStandardField = value;
        }
    }

    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class LabelStandard
    {
        private int idField;
        private string labelTypeField;
        private string styleNameField;
        private string graphViewField;
        private double anchorValField;
        private string placementField;

        /// <summary>
        /// Every property of an entry is an XML attribute named after the property, so a missing
        /// attribute leaves its field at the default, 0 or null.
        /// </summary>
        [XmlAttribute()]
        public int ID
        {
            get => this.idField;
            set => this.idField = value;
        }

        [XmlAttribute()]
        public string LabelType
        {
            get => this.labelTypeField;
            set => this.labelTypeField = value;
        }

        [XmlAttribute()]
        public string StyleName
        {
            get => this.styleNameField;
            set => this.styleNameField = value;
        }

        [XmlAttribute()]
        public string GraphView
        {
            get => this.graphViewField;
            set => this.graphViewField = value;
        }

        /// <summary>
        /// XmlSerializer writes and parses this double in the culture-invariant XML number format.
        /// </summary>
        [XmlAttribute()]
        public double AnchorVal
        {
            get => this.anchorValField;
            set => this.anchorValField = value;
        }

        [XmlAttribute()]
        public string Placement
        {
            get => this.placementField;
            set => this.placementField = value;
        }
    }
}
