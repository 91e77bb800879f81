/*
 * Checks that command prompts, ribbon command strings and palette icons come from the add-in's
 * resources. The ribbon test reads the host's private static command table through reflection
 * after starting an empty host. It then formats every public static Btn_..._Command string with
 * "Pnpt" and requires each result to be registered.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using CadHost;
using RaldaTia.Localization;
using Xunit;

namespace PipeNetworkTools.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void PromptsAndCommandStringsComeFromTheResources()
        {
            string output = Host.Run("network.xml", "MELMEVEX_DaylightPipeToSurface\n*Cancel*\n");
            Assert.Contains("Select a pipe near the end to extend [Settings]: ", output);
            Assert.Equal("MELMEVEX_PnptSettings", string.Format(Commands.Btn_Settings_Command, "Pnpt"));
        }

        [Fact]
        public void PalettesGetTheirIcon()
        {
            // The provider must be initialized with the app's resource context before GetIcon can
            // find the image.
            LanvoNo.RibbonHelpers.RibbonImageProvider.Initialize(PipeNetworkToolsCommands.appResourceContext);
            Assert.NotNull(LanvoNo.RibbonHelpers.RibbonImageProvider.GetIcon("VelsaBex_16x16"));
        }

        // Buttons whose command is nowhere in the tree keep an empty command.
        static readonly string[] NoCommand = { "Btn_DepthRim_Command", "Btn_MatchPartDesc_Command", "Btn_ExcavationBreaklines_Command", "Btn_ExcavationSurface_Command" };

        [Fact]
        public void EveryRibbonButtonSendsARegisteredCommand()
        {
            Host.Run(null, "");
            // Read as IDictionary so Contains checks the registered command names as keys.
            var registered = (IDictionary)typeof(CommandHost).GetField("commands", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var buttons = typeof(Commands).GetProperties(BindingFlags.Static | BindingFlags.Public)
                .Where(p => p.Name.StartsWith("Btn_") && p.Name.EndsWith("_Command") && !NoCommand.Contains(p.Name)).ToList();
            // Without this, a filter matching nothing would let the loop pass vacuously.
            Assert.NotEmpty(buttons);
            foreach (var button in buttons)
            {
                // {0} takes "Pnpt", so Btn_Settings_Command becomes "MELMEVEX_PnptSettings", as
                // the prompt test above shows.
                string line = string.Format((string)button.GetValue(null), "Pnpt");
                Assert.True(registered.Contains(line), button.Name + " = \"" + line + "\"");
            }
        }
    }
}
