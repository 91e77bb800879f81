// Stand-in for the CAD host's command line: every prompt, message and dialog of the console host goes through here.
using System;
using System.Collections.Generic;

namespace CadHost
{
    public static class HostConsole
    {
        static readonly LinkedList<string> pending = new LinkedList<string>();
        static bool atLineStart = true;

        public static string ReadLine()
        {
            if (pending.Count == 0) return Console.In.ReadLine();
            var line = pending.First.Value;
            pending.RemoveFirst();
            return line;
        }

        public static void WriteLine(string text)
        {
            Write(text + "\n");
        }

        // Like the host's command line, a message's leading line break is dropped when the cursor is already at the start of a line.
        public static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            if (atLineStart && text.StartsWith("\r\n")) text = text.Substring(2);
            else if (atLineStart && text.StartsWith("\n")) text = text.Substring(1);
            if (text.Length == 0) return;
            Console.Out.Write(text);
            atLineStart = text.EndsWith("\n");
        }

        internal static void EndLine()
        {
            if (!atLineStart) Write("\n");
        }

        internal static int Pending => pending.Count;

        internal static void PushFront(IList<string> lines)
        {
            for (int i = lines.Count - 1; i >= 0; i--) pending.AddFirst(lines[i]);
        }

        internal static void DropPendingDownTo(int count)
        {
            while (pending.Count > count) pending.RemoveFirst();
        }
    }

    internal static class Prompt
    {
        internal const string CancelAnswer = "*Cancel*";

        // Writes the prompt on a line of its own, reads the answer from the next input line and echoes it so the transcript reads like the host's command line.
        internal static string Ask(string message)
        {
            HostConsole.EndLine();
            HostConsole.Write(message);
            var line = HostConsole.ReadLine();
            HostConsole.WriteLine(line ?? "");
            return line?.Trim();
        }
    }
}
