/*
 * Links flat group and account records into a tree by parent ID, then returns the top-level groups
 * followed by the accounts that have no parent. It also toggles metadata bit flags on a field,
 * swaps a field's sort position with its neighbour, and maps icon names to files of one size found
 * in an Icons folder beside the application. The arrange methods change the passed groups by
 * adding to their Groups and Accounts collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Galrador;
using System.Collections;

namespace PrideZa.Core
{
    public class PrideZaBLL
    {
        public static IEnumerable<IGroup> ArrangeGroups(IEnumerable<IGroup> groups)
        {
            // A group with a null ID is keyed as "-1". ToDictionary throws if two groups share a
            // key, including two groups with null IDs.
            Dictionary<string, IGroup> gDict = groups.ToDictionary(g => g.ID ?? "-1");

            foreach (IGroup g in groups.Where(g => g.ParentID != null))
            {
                IGroup parent = null; 
                
                if (gDict.TryGetValue(g.ParentID, out parent))
                    parent.Groups.Add(g);
            }

            // A child group is reachable only through its parent. A group whose ParentID matches
            // no group ends up in neither the tree nor this result.
            return groups.Where(g => g.ParentID == null);
        }

        public static IEnumerable<INestable> ArrangeGroups(IEnumerable<IGroup> groups, IEnumerable<IAccount> accounts)
        {
            List<INestable> masterList = ArrangeGroups(groups).Cast<INestable>().ToList();
            IEnumerable<INestable> rootAccounts = new IAccount[0];

            if (accounts != null)
            {
                // Accounts with a null parent are grouped under "-1". A group whose ID is null or
                // "-1" therefore also receives these root accounts, and they are still returned at
                // the top level.
                var aDict = accounts.GroupBy(a => a.ParentID ?? "-1").ToDictionary(a => a.Key ?? "-1", a => a);

                foreach (IGroup g in groups)
                {
                    IGrouping<string, IAccount> toAdd = null;
                    
                    if (aDict.TryGetValue(g.ID ?? "-1", out toAdd))
                        foreach (IAccount a in toAdd)
                            g.Accounts.Add(a);
                }

                // rootAccounts starts as an empty array, so AddRange works when accounts is null
                // or every account has a parent.
                if (aDict.ContainsKey("-1"))
                    rootAccounts = aDict["-1"].Cast<INestable>();
            }

            masterList.AddRange(rootAccounts);
            return masterList;
        }

        public static void ToggleMetaFlag(IField field, FieldMetaData flag)
        {
            // The flag counts as set only when all of its bits are present. For example, with Meta
            // holding A and a flag of A|B, the bits are ORed, giving A|B, and nothing is cleared.
            bool set = (field.Meta & flag) == flag;

            if (set)
            {
                field.Meta = field.Meta & ~flag;
                Console.WriteLine(string.Format("{0} was {1}, flag unset", field.Name, flag.ToString()));
            }
            else
            {
                field.Meta = field.Meta | flag;
                Console.WriteLine(string.Format("{0} not {1}, flag set", field.Name, flag.ToString()));
            }
        }

        /// <summary>
        /// Only the sign of direction matters, and zero does nothing. For example, moving a field
        /// at 3 down sets the field at 4 to 3 and this field to 4.
        /// </summary>
        public static void MoveField(IField field, IEnumerable<IField> fields, int direction)
        {
            int currentPos = field.SortIndex;

            if (direction > 0) // down
            {
                foreach (IField f in fields.Where(f => f.SortIndex == currentPos + 1))
                    f.SortIndex -= 1;

                field.SortIndex += 1;
            }
            else if (direction < 0) // up
            {
                foreach (IField f in fields.Where(f => f.SortIndex == currentPos - 1))
                    f.SortIndex += 1;

                field.SortIndex -= 1;
            }
        }

        public static Dictionary<string, string> GetIconNames(int requiredSize)
        {
            string iconPath = Path.Combine(Utils.GetApplicationPath(), "Icons");
            string[] files = Directory.GetFiles(iconPath);
            var available = new Dictionary<string, string>();

            foreach (string f in files)
            {
                string basename = Path.GetFileNameWithoutExtension(f);
                // For example, "save_16" gives name "save" and size 16, and "save_big" gives
                // "save" with the required size. "_16" and "save_" are kept whole.
                int lastUnderscore = basename.LastIndexOf('_');
                string name;
                int size;

                if (lastUnderscore > 0 && //make sure the file name isn't just "_n"
                    lastUnderscore + 1 < basename.Length)
                {
                    name = basename.Substring(0, lastUnderscore);

                    try { size = int.Parse(basename.Substring(lastUnderscore + 1)); }
                    catch { size = requiredSize; } //assume an icon without a numeric size suffix has the required size
                }
                else
                {
                    name = basename;
                    size = requiredSize;
                }

                //only add the icon we're actually looking for to our collection
                if (size == requiredSize && !available.ContainsKey(name))
                    available.Add(name, f);
            }
            return available;
        }
    }

    public class StatusMessage
    {
        public enum StatusMessageType
        {
            Error,
            Success,
            Status,
            Other,
            Style1,
            Style2
        }

        public string Message { get; set; }
        public StatusMessageType MessageType { get; set; }
        public bool Multipart { get; set; }

        public StatusMessage(string message, StatusMessageType type)
        {
            this.Message = message;
            this.MessageType = type;
            // Multipart defaults to false unless the three-argument constructor sets it.
            this.Multipart = false;
        }

        public StatusMessage(string message, StatusMessageType type, bool multipart)
            : this(message, type)
        {
            this.Multipart = multipart;
        }
    }
}
