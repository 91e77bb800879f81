/*
 * Fixed English strings used as prefixes in command-line error output and as the prompt text for
 * selecting structures for the report.
 */
using System;
using System.Collections.Generic;

namespace PipeNetworkStructureReport.Resources
{
    class UIStringsAlias
    {        
        public static string WriteMessageErrorIn = "Error in";
        public static string WriteMessageInnerException = "Inner Exception";
        public static string WriteMessageStackTrace = "Stack Trace";
        public static string WriteMessageToString = "To String";
        public static string SelectStructuresPrompt = "Select Structures for report: ";

    }
}
