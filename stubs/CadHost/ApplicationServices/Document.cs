// Stand-in for the CAD host's drawing document (Autodesk.AutoCAD.ApplicationServices.Document): database, editor, command events.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document : DisposableWrapper
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public string Name { get; internal set; }

        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        public Hashtable UserData { get; } = new Hashtable();

        public event CommandEventHandler CommandWillStart;

        public event CommandEventHandler CommandEnded;

        internal readonly List<string> RunningCommands = new List<string>();

        internal readonly List<string> SentStrings = new List<string>();

        /// <summary>
        /// Returns a lock that locks nothing; the CAD host locks the document until the lock is
        /// disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>
        /// Only records the trimmed non-empty lines in SentStrings; the CAD host queues the string
        /// to run as command input.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            foreach (var line in command.Split('\n'))
                if (line.Trim().Length > 0) SentStrings.Add(line.Trim());
        }

        internal void OnCommandWillStart(string name)
        {
            RunningCommands.Add(name);
            CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        }

        // A command that threw ends without CommandEnded, as in the host (which reports it as failed).
        internal void OnCommandEnded(string name, bool succeeded)
        {
            RunningCommands.Remove(name);
            if (succeeded) CommandEnded?.Invoke(this, new CommandEventArgs(name));
        }
    }

    public class DocumentLock : DisposableWrapper
    {
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

        public string GlobalCommandName { get; }
    }
}
