using System;

namespace PipeNetworkTools.Graphics
{
    /// <summary>
    /// Serves purely as a holder for static strings: no member depends on an instance, so values
    /// are read through the type name, for example Icons.Add.
    /// </summary>
    public class Icons
    {
        /// <summary>
        /// Empty constructor; an Icons object exposes nothing beyond the type itself, because every
        /// property in this class is static.
        /// </summary>
        public Icons()
        {
        }

        /// <summary>
        /// The underscore is needed because true and false are C# keywords and cannot be bare
        /// identifiers. This entry and _False resolve in a different assembly from every other
        /// entry here, and their file names already carry Hover and a 96x96 size, so they have no
        /// separate base and _Hover pair.
        /// </summary>
        public static string _True { get; } = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_Check_Hover_96x96.png";

        public static string _False { get; } = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_X_Hover_96x96.png";
        public static string _2DCenCen { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_2DCenCen_256x256.png";
        /// <summary>
        /// Hover variants keep the base file name and insert _Hover before the size:
        /// Icon_2DCenCen_256x256.png becomes Icon_2DCenCen_Hover_256x256.png. When a resource is
        /// renamed, both strings of the pair have to be changed together or the two states will
        /// show different pictures.
        /// </summary>
        public static string _2DCenCen_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_2DCenCen_Hover_256x256.png";
        public static string _2DEdEd { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_2DEdEd_256x256.png";
        public static string _2DEdEd_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_2DEdEd_Hover_256x256.png";
        /// <summary>
        /// The 3D entries mirror the 2D ones name for name, each with its own _Hover partner.
        /// </summary>
        public static string _3DCenCen { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_3DCenCen_256x256.png";
        public static string _3DCenCen_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_3DCenCen_Hover_256x256.png";
        public static string _3DEdEd { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_3DEdEd_256x256.png";
        public static string _3DEdEd_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_3DEdEd_Hover_256x256.png";
        /// <summary>
        /// Get-only auto-properties with initializers are assigned once during type initialization
        /// and have no setter, so every reader sees the same string for the life of the process and
        /// no code can redirect an icon at run time.
        /// </summary>
        public static string Add { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Add_256x256.png";
        public static string Add_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Add_Hover_256x256.png";
        /// <summary>
        /// Alignment and Alignment_Style are separate images; the _Style suffix sits before _Hover
        /// in both the property name and the file name.
        /// </summary>
        public static string Alignment { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Alignment_256x256.png";
        public static string Alignment_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Alignment_Hover_256x256.png";
        public static string Alignment_Style { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Alignment_Style_256x256.png";
        public static string Alignment_Style_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Alignment_Style_Hover_256x256.png";
        /// <summary>
        /// The four AlignOff entries (End, Left, Right, Start) each pair a base and a _Hover image,
        /// eight properties in all.
        /// </summary>
        public static string AlignOffEnd { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffEnd_256x256.png";
        public static string AlignOffEnd_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffEnd_Hover_256x256.png";
        public static string AlignOffLeft { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffLeft_256x256.png";
        public static string AlignOffLeft_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffLeft_Hover_256x256.png";
        public static string AlignOffRight { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffRight_256x256.png";
        public static string AlignOffRight_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffRight_Hover_256x256.png";
        public static string AlignOffStart { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffStart_256x256.png";
        public static string AlignOffStart_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_AlignOffStart_Hover_256x256.png";
        /// <summary>
        /// Catalog and its _Hover partner follow the base and _Hover naming exactly, so the
        /// property name matches the file name minus the Icon_ prefix and size suffix.
        /// </summary>
        public static string Catalog { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Catalog_256x256.png";
        public static string Catalog_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Catalog_Hover_256x256.png";
        /// <summary>
        /// Decimal has no _Hover partner, unlike its neighbours; code that looks up a hover string
        /// by appending _Hover to a property name gets no match for this entry. Global, NonGlobal
        /// and Percentage are the other single entries in this class.
        /// </summary>
        public static string Decimal { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Decimal_256x256.png";
        public static string Description { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Description_256x256.png";
        public static string Description_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Description_Hover_256x256.png";
        /// <summary>
        /// ErrorComment and Expression each keep the plain base and _Hover pattern.
        /// </summary>
        public static string ErrorComment { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ErrorComment_256x256.png";
        public static string ErrorComment_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ErrorComment_Hover_256x256.png";
        public static string Expression { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Expression_256x256.png";
        public static string Expression_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Expression_Hover_256x256.png";
        /// <summary>
        /// FeatureLine and FeatureLine_Style are two distinct pictures, each with a _Hover partner,
        /// four properties in all.
        /// </summary>
        public static string FeatureLine { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FeatureLine_256x256.png";
        public static string FeatureLine_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FeatureLine_Hover_256x256.png";
        public static string FeatureLine_Style { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FeatureLine_Style_256x256.png";
        public static string FeatureLine_Style_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FeatureLine_Style_Hover_256x256.png";
        /// <summary>
        /// FilterParts and Function each come as a base and _Hover pair.
        /// </summary>
        public static string FilterParts { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FilterParts_256x256.png";
        public static string FilterParts_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_FilterParts_Hover_256x256.png";
        public static string Function { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Function_256x256.png";
        public static string Function_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Function_Hover_256x256.png";
        /// <summary>
        /// Global has no _Hover partner; NonGlobal further down is likewise single.
        /// </summary>
        public static string Global { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Global_256x256.png";
        /// <summary>
        /// Layer, Mtext and Multileader each come as a base and _Hover pair.
        /// </summary>
        public static string Layer { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Layer_256x256.png";
        public static string Layer_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Layer_Hover_256x256.png";
        public static string Mtext { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Mtext_256x256.png";
        public static string Mtext_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Mtext_Hover_256x256.png";
        public static string Multileader { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Multileader_256x256.png";
        public static string Multileader_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Multileader_Hover_256x256.png";
        /// <summary>
        /// A static property named Name is legal here because it only has to be unique within this
        /// class.
        /// </summary>
        public static string Name { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Name_256x256.png";
        public static string Name_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Name_Hover_256x256.png";
        /// <summary>
        /// NonGlobal is single, like Global; there is no NonGlobal_Hover to swap to.
        /// </summary>
        public static string NonGlobal { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_NonGlobal_256x256.png";
        /// <summary>
        /// Part_Family keeps the underscore in both the property name and the file name.
        /// </summary>
        public static string Part_Family { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Part_Family_256x256.png";
        public static string Part_Family_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Part_Family_Hover_256x256.png";
        /// <summary>
        /// The property and file names differ here: Percentage points at Icon_Percent_256x256.png,
        /// so a search for a file named after the property will not find it. This entry also has no
        /// _Hover partner.
        /// </summary>
        public static string Percentage { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Percent_256x256.png";
        /// <summary>
        /// PipeNetwork and PressurePipeNetwork further down are separate images, each with its own
        /// _Hover partner.
        /// </summary>
        public static string PipeNetwork { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PipeNetwork_256x256.png";
        public static string PipeNetwork_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PipeNetwork_Hover_256x256.png";
        /// <summary>
        /// The Pipe_ group has five kinds (Domain, Material, PartList, Rule, Style), each as a base
        /// and _Hover pair, and the Structure_ group below repeats the same five, so the two sets
        /// can be kept in step one for one.
        /// </summary>
        public static string Pipe_Domain { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Domain_256x256.png";
        public static string Pipe_Domain_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Domain_Hover_256x256.png";
        public static string Pipe_Material { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Material_256x256.png";
        public static string Pipe_Material_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Material_Hover_256x256.png";
        public static string Pipe_PartList { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_PartList_256x256.png";
        public static string Pipe_PartList_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_PartList_Hover_256x256.png";
        public static string Pipe_Rule { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Rule_256x256.png";
        public static string Pipe_Rule_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Rule_Hover_256x256.png";
        public static string Pipe_Style { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Style_256x256.png";
        public static string Pipe_Style_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Pipe_Style_Hover_256x256.png";
        public static string PressurePipeNetwork { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PressurePipeNetwork_256x256.png";
        public static string PressurePipeNetwork_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PressurePipeNetwork_Hover_256x256.png";
        /// <summary>
        /// ProfileLabelSet, ProfileView, Profile and Profile_Style are four distinct images, each
        /// paired with a _Hover variant.
        /// </summary>
        public static string ProfileLabelSet { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ProfileLabelSet_256x256.png";
        public static string ProfileLabelSet_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ProfileLabelSet_Hover_256x256.png";
        public static string ProfileView { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ProfileView_256x256.png";
        public static string ProfileView_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_ProfileView_Hover_256x256.png";
        public static string Profile { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Profile_256x256.png";
        public static string Profile_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Profile_Hover_256x256.png";
        public static string Profile_Style { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Profile_Style_256x256.png";
        public static string Profile_Style_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Profile_Style_Hover_256x256.png";
        /// <summary>
        /// PropSelect, Refresh and Remove each come as a base and _Hover pair.
        /// </summary>
        public static string PropSelect { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PropSelect_256x256.png";
        public static string PropSelect_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_PropSelect_Hover_256x256.png";
        public static string Refresh { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Refresh_256x256.png";
        public static string Refresh_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Refresh_Hover_256x256.png";
        public static string Remove { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Remove_256x256.png";
        public static string Remove_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Remove_Hover_256x256.png";
        /// <summary>
        /// Three SelectionMode images (Multiple, Network, Path), each with a _Hover partner; the
        /// suffix after SelectionMode_ matches the file name exactly.
        /// </summary>
        public static string SelectionMode_Multiple { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Multiple_256x256.png";
        public static string SelectionMode_Multiple_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Multiple_Hover_256x256.png";
        public static string SelectionMode_Network { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Network_256x256.png";
        public static string SelectionMode_Network_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Network_Hover_256x256.png";
        public static string SelectionMode_Path { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Path_256x256.png";
        public static string SelectionMode_Path_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectionMode_Path_Hover_256x256.png";
        /// <summary>
        /// SelectPartsAlignment and its _Hover partner follow the standard pattern.
        /// </summary>
        public static string SelectPartsAlignment { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectPartsAlignment_256x256.png";
        public static string SelectPartsAlignment_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SelectPartsAlignment_Hover_256x256.png";
        /// <summary>
        /// SettingsGlobal and SettingsRibbon are separate images, each paired with a _Hover
        /// variant.
        /// </summary>
        public static string SettingsGlobal { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SettingsGlobal_256x256.png";
        public static string SettingsGlobal_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SettingsGlobal_Hover_256x256.png";
        public static string SettingsRibbon { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SettingsRibbon_256x256.png";
        public static string SettingsRibbon_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SettingsRibbon_Hover_256x256.png";
        /// <summary>
        /// Site and its _Hover partner follow the standard pattern.
        /// </summary>
        public static string Site { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Site_256x256.png";
        public static string Site_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Site_Hover_256x256.png";
        /// <summary>
        /// Five SlopeMode images (Center, CrownWall, Crown, InvertWall, Invert), each with a _Hover
        /// partner, ten properties in all. CrownWall and Crown are separate files, as are
        /// InvertWall and Invert.
        /// </summary>
        public static string SlopeMode_Center { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Center_256x256.png";
        public static string SlopeMode_Center_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Center_Hover_256x256.png";
        public static string SlopeMode_CrownWall { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_CrownWall_256x256.png";
        public static string SlopeMode_CrownWall_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_CrownWall_Hover_256x256.png";
        public static string SlopeMode_Crown { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Crown_256x256.png";
        public static string SlopeMode_Crown_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Crown_Hover_256x256.png";
        public static string SlopeMode_InvertWall { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_InvertWall_256x256.png";
        public static string SlopeMode_InvertWall_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_InvertWall_Hover_256x256.png";
        public static string SlopeMode_Invert { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Invert_256x256.png";
        public static string SlopeMode_Invert_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_SlopeMode_Invert_Hover_256x256.png";
        /// <summary>
        /// StructureBottom and StructureSump have no underscore after Structure, unlike the
        /// Structure_ group that follows; the file names match that spelling.
        /// </summary>
        public static string StructureBottom { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_StructureBottom_256x256.png";
        public static string StructureBottom_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_StructureBottom_Hover_256x256.png";
        public static string StructureSump { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_StructureSump_256x256.png";
        public static string StructureSump_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_StructureSump_Hover_256x256.png";
        /// <summary>
        /// Mirrors the Pipe_ group with the same five kinds and _Hover pairs, pointing at
        /// Structure_ file names.
        /// </summary>
        public static string Structure_Domain { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Domain_256x256.png";
        public static string Structure_Domain_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Domain_Hover_256x256.png";
        public static string Structure_Material { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Material_256x256.png";
        public static string Structure_Material_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Material_Hover_256x256.png";
        public static string Structure_PartList { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_PartList_256x256.png";
        public static string Structure_PartList_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_PartList_Hover_256x256.png";
        public static string Structure_Rule { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Rule_256x256.png";
        public static string Structure_Rule_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Rule_Hover_256x256.png";
        public static string Structure_Style { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Style_256x256.png";
        public static string Structure_Style_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Structure_Style_Hover_256x256.png";
        /// <summary>
        /// The property name does not come from the file name here: Style_LabelEdit and
        /// Style_TableEdit point at files named CrossingLabelStyle and CrossingTableStyle. Changing
        /// either image means editing the string, not the property.
        /// </summary>
        public static string Style_LabelEdit { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_CrossingLabelStyle_256x256.png";
        public static string Style_LabelEdit_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_CrossingLabelStyle_Hover_256x256.png";
        public static string Style_TableEdit { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_CrossingTableStyle_256x256.png";
        public static string Style_TableEdit_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_CrossingTableStyle_Hover_256x256.png";
        /// <summary>
        /// Surface and Table each come as a base and _Hover pair.
        /// </summary>
        public static string Surface { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Surface_256x256.png";
        public static string Surface_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Surface_Hover_256x256.png";
        public static string Table { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Table_256x256.png";
        public static string Table_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_Table_Hover_256x256.png";
        /// <summary>
        /// TreeView_Collapse and TreeView_Expand each come as a base and _Hover pair.
        /// </summary>
        public static string TreeView_Collapse { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_TreeView_Collapse_256x256.png";
        public static string TreeView_Collapse_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_TreeView_Collapse_Hover_256x256.png";
        public static string TreeView_Expand { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_TreeView_Expand_256x256.png";
        /// <summary>
        /// When adding an entry, keep the base and _Hover strings matched to resources actually
        /// compiled into the assembly: a misspelled path still compiles, and the error shows only
        /// when the URI is resolved at run time.
        /// </summary>
        public static string TreeView_Expand_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Icon_TreeView_Expand_Hover_256x256.png";
        
    }
}
