/*
 * Holds fixed English selection prompts for polylines, pipes and the main network.
 */
namespace ObroTia.Alias
{
    public class PromptStringsAlias
    {
        /// <summary>
        /// Message "Select polylines"
        /// </summary>
        public static string PromptRemovePolylines = "Select polylines";
        /// <summary>
        /// The remove and select prompts share the same text.
        /// </summary>
        public static string PromptSelectPolylines = "Select polylines";

        /// <summary>
        /// Message "Select pipes"
        /// </summary>
        public static string PromptRemovePipes = "Select pipes";
        public static string PromptSelectPipes = "Select pipes";

        /// <summary>
        /// The user may pick either a pipe or a structure here.
        /// </summary>
        public static string PromptSelectMainNetwork = "Select a pipe or structure in the main network";
    }
}
