/*
 * Holds a free-text field and two lists of file actions, standard and specific. Each action
 * records a command type, a name, a path, a value and a separate command info string.
 */
using System.Collections.Generic;

namespace ZalmeMex.Features.Files
{
    public class FileSpecificInfo
    {
        public string OtherInfo;
        public readonly List<FileAction> StandardActions;
        public readonly List<FileAction> SpecificActions;

        /// <summary>
        /// The lists are readonly, so each instance keeps the same two lists for its whole life.
        /// Callers fill them and do not replace them.
        /// </summary>
        public FileSpecificInfo ()
        {
            OtherInfo = "";
            StandardActions = new List<FileAction>();
            SpecificActions = new List<FileAction>();
        }

        public class FileAction
        {
            public string CmdType;
            public string Name;
            public string Path;
            public string Value;
            public string CmdInfo;
           
            /// <summary>
            /// CmdInfo is not set by this constructor and stays null until it is assigned.
            /// </summary>
            public FileAction(string cmdType, string name, string path, string value)
            {
                Name = name;
                Path = path;
                Value = value;
                CmdType = cmdType;
            }
        }
    }
}
