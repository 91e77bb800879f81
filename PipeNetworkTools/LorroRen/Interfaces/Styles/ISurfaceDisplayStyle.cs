/*
 * Holds display settings for the parts of a surface, each split into a plan-view and a model-view
 * variant. Visibility flags are nullable bools, so a null is a third state apart from true and
 * false. Layer ids are typed as object, which leaves their concrete type to the implementation.
 */
namespace LorroRen.Interfaces.Styles
{
	public interface ISurfaceDisplayStyle
	{
		/// <summary>
		/// Six components, each with a Plan flag followed by a Model flag.
		/// </summary>
		bool? BoundaryPlanVisibility { get; set; }
		bool? BoundaryModelVisibility { get; set; }
		bool? TrianglePlanVisibility { get; set; }
		bool? TriangleModelVisibility { get; set; }
		bool? PointPlanVisibility { get; set; }
		bool? PointModelVisibility { get; set; }
		bool? ContourMinorPlanVisibility { get; set; }
		bool? ContourMinorModelVisibility { get; set; }
		bool? ContourMajorPlanVisibility { get; set; }
		bool? ContourMajorModelVisibility { get; set; }
		bool? UserContourPlanVisibility { get; set; }
		bool? UserContourModelVisibility { get; set; }

		/// <summary>
		/// Analysis overlays get visibility flags only; none of them has a layer id below.
		/// </summary>
		bool? AnalysisContoursPlanVisibility { get; set; }
		bool? AnalysisContoursModelVisibility { get; set; }
		bool? AnalysisWatershedPlanVisibility { get; set; }
		bool? AnalysisWatershedModelVisibility { get; set; }
		bool? AnalysisSlopeArrowsPlanVisibility { get; set; }
		bool? AnalysisSlopeArrowsModelVisibility { get; set; }
		bool? AnalysisSlopesPlanVisibility { get; set; }
		bool? AnalysisSlopesModelVisibility { get; set; }
		bool? AnalysisElevationsPlanVisibility { get; set; }
		bool? AnalysisElevationsModelVisibility { get; set; }
		bool? AnalysisDirectionPlanVisibility { get; set; }
		bool? AnalysisDirectionModelVisibility { get; set; }
		bool? AnalysisUserContoursPlanVisibility { get; set; }
		bool? AnalysisUserContoursModelVisibility { get; set; }

		/// <summary>
		/// Layer ids pair one-to-one with the first twelve visibility flags, per component and
		/// view.
		/// </summary>
		object BoundaryPlanLayerId { get; set; }
		object BoundaryModelLayerId { get; set; }
		object TrianglePlanLayerId { get; set; }
		object TriangleModelLayerId { get; set; }
		object PointPlanLayerId { get; set; }
		object PointModelLayerId { get; set; }
		object ContourMinorPlanLayerId { get; set; }
		object ContourMinorModelLayerId { get; set; }
		object ContourMajorPlanLayerId { get; set; }
		object ContourMajorModelLayerId { get; set; }
		object UserContourPlanLayerId { get; set; }
		object UserContourModelLayerId { get; set; }
	}
}
