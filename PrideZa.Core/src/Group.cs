using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Galrador;

namespace PrideZa.Core
{
    public class GroupBase : IGroup, INestable, IComparable
    {
        #region IGroup Members

        /// <summary>
        /// Unique group identifier.
        /// </summary>
        public virtual string ID { get; set; }

        /// <summary>
        /// Group name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Name of the group's icon.
        /// </summary>
        public virtual string Icon { get; set; }

        /// <summary>
        /// Collection of groups.
        /// </summary>
        public virtual IList<IGroup> Groups { get; set; }

        /// <summary>
        /// Collection of accounts.
        /// </summary>
        public virtual IList<IAccount> Accounts { get; set; }

        /// <summary>
        /// All IAccounts and IGroups.
        /// </summary>
        public virtual IList<INestable> Children
        {
            get
            {
                var contents = new List<INestable>(Accounts.Cast<INestable>());
                contents.AddRange(Groups.Cast<INestable>());
                return contents;
            }
        }

        /// <summary>
        /// ID of this group's parent.
        /// </summary>
        public virtual string ParentID { get; set; }

        /// <summary>
        /// Index for sorting Groups.
        /// </summary>
        public virtual int SortIndex { get; set; }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupBase()
        {
            ID = Utils.GenID(true);
            Icon = Constants.DefaultGroupIcon;
            Groups = new List<IGroup>();
            Accounts = new List<IAccount>();
        }

        /// <summary>
        /// Find a group based on Group ID.
        /// </summary>
        /// <param name="groupId">A Group ID.</param>
        /// <returns>An IGroup instance.</returns>
        public IGroup FindGroup(string groupId)
        {
            if (ID == groupId)
            {
                return this;
            }
            else
            {
                foreach (var group in Groups)
                {
                    var result = group.FindGroup(groupId);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Flattens the structure into an IEnumerable of IGroup objects.
        /// </summary>
        /// <returns>An IEnumerable.</returns>
        public IEnumerable<IGroup> Flatten()
        {
            var result = new List<IGroup>();
            foreach (var group in Groups)
            {
                result.AddRange(group.Flatten());
            }
            result.Add(this);
            return result;
        }

        /// <summary>
        /// Exports the group to an XElement structure suitable for serialization.
        /// </summary>
        /// <returns>A group XElement.</returns>
        public XElement ToXElement()
        {
            /* <group id="" sortindex="">
             *      <title />
             *      <icon />
             *      <parentid />
             * </group>
             */
            var groupNode = new XElement("group",
                new XElement("title", HtmlUtils.HtmlEncode(Name)),
                new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
                new XAttribute("id", HtmlUtils.HtmlEncode(ID)),
                new XElement("parentid", HtmlUtils.HtmlEncode(ParentID)),
                new XAttribute("sortindex", SortIndex)
                );

            return groupNode;
        }

        /// <summary>
        /// Parses a group XElement.
        /// </summary>
        /// <param name="element">XElement to be parsed.</param>
        /// <returns>A Group object.</returns>
        public static IGroup FromXElement(XElement element)
        {
            try
            {
                string parentId = HtmlUtils.HtmlDecode(element.Element("parentid").Value);
                var group = new GroupBase
                {
                    Name = HtmlUtils.HtmlDecode(element.Element("title").Value),
                    Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
                    ID = HtmlUtils.HtmlDecode(element.Attribute("id").Value),
                    ParentID = string.IsNullOrEmpty(parentId) ? null : parentId,
                    SortIndex = int.Parse(element.Attribute("sortindex").Value)
                };
                return group;
            }
            catch
            {
                throw new Exception("Invalid group");
            }
        }

        /// <summary>
        /// For presentation display.
        /// </summary>
        /// <returns>Group '{Name}' ({ID})</returns>
        public override string ToString()
        {
            return string.Format("Group '{0}' ({1})", Name, ID);
        }

        #region IClonable Members

        public virtual IGroup Clone()
        {
            var g = new GroupBase()
            {
                ID = this.ID,
                Name = this.Name,
                Icon = this.Icon,
                ParentID = this.ParentID,
                SortIndex = this.SortIndex,
            };
            foreach (var child in this.Groups)
            {
                g.Groups.Add(child.Clone());
            }

            foreach (var child in this.Accounts)
            {
                g.Accounts.Add(child.Clone());
            }

            return g;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var group = obj as IGroup;
            if (group == null)
            {
                return -1;
            }

            return string.Compare(Name, group.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
    /// <summary>
    /// A basic Group. See GroupBase.
    /// </summary>
    /// <seealso cref="PrideZa.Core.GroupBase"/>
    public class Group : GroupBase
    {
    }

    /// <summary>
    /// Holds exceptions (mostly for throwing later).
    /// </summary>
    public class MultipleExceptionLogger : ILogProvider
    {
        #region ILogProvider Members

        public List<Exception> MessageLog { get; set; }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="message"></param>
        public void Log(string message)
        { }

        /// <summary>
        /// Logs <code>message</code> as an error or message.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="isError">True if the <code>message</code> is an error.</param>
        public void Log(string message, bool isError)
        {
            if (isError)
            {
                MessageLog.Add(new Exception(message));
            }
        }

        /// <summary>
        /// Logs <code>message</code> as a <code>StatusMessageType</code>.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="messageType">Message type.</param>
        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            if (messageType == StatusMessage.StatusMessageType.Error)
            {
                MessageLog.Add(new Exception(message));
            }
        }

        /// <summary>
        /// Logs a <code>StatusMessage</code>.
        /// </summary>
        /// <param name="message">The <code>StatusMessage</code>.</param>
        public void Log(StatusMessage message)
        {
            if (message.MessageType == StatusMessage.StatusMessageType.Error)
            {
                MessageLog.Add(new Exception(message.Message));
            }
        }
        #endregion

        public MultipleExceptionLogger()
        {
            MessageLog = new List<Exception>();
        }
    }
}
