// Stand-in for the CAD host's task dialog (Autodesk.Windows.TaskDialog): the console host prints its texts and reads the chosen button like a prompt.
using System;
using System.Linq;
using CadHost;

namespace Autodesk.Windows
{
    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4
    }

    public enum TaskDialogResult
    {
        Ok = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public class TaskDialog
    {
        public string WindowTitle { get; set; }

        public string MainInstruction { get; set; }

        public string ContentText { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public int DefaultButton { get; set; }

        /// <summary>
        /// hwndOwner is ignored and no window opens: the texts go to the console and the button is
        /// read as a typed answer, where empty or end of input gives the default and a prefix
        /// matching one button picks it.
        /// </summary>
        public TaskDialogResult Show(IntPtr hwndOwner)
        {
            foreach (var text in new[] { WindowTitle, MainInstruction, ContentText })
                if (!string.IsNullOrEmpty(text)) HostConsole.WriteLine(text);
            var buttons = Enum.GetValues(typeof(TaskDialogCommonButtons)).Cast<TaskDialogCommonButtons>()
                .Where(b => b != TaskDialogCommonButtons.None && CommonButtons.HasFlag(b)).ToList();
            if (buttons.Count == 0) buttons.Add(TaskDialogCommonButtons.Ok);
            var results = buttons.Select(b => (TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), b.ToString())).ToList();
            var def = results.Contains((TaskDialogResult)DefaultButton) ? (TaskDialogResult)DefaultButton : results[0];
            while (true)
            {
                var line = Prompt.Ask("[" + string.Join("/", results) + "] <" + def + ">: ");
                if (line == null || line.Length == 0) return def;
                if (line == Prompt.CancelAnswer) return TaskDialogResult.Cancel;
                var hit = results.Where(r => r.ToString().StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (hit.Count == 1) return hit[0];
            }
        }
    }
}
