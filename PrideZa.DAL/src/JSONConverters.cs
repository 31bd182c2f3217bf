/*
 * Maps accounts, groups and templates to and from the JSON records stored on legacy file lines.
 * Each JSON* class is one record shape, with a parameterless constructor that the serializer uses
 * when reading and a constructor that copies a live item when writing. JSONConverters turns a
 * deserialized record back into an AccountBase, GroupBase or TemplateBase. When writing, fields
 * are cloned, so a record never holds the item's own field objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrideZa.Core;
using PrideZa.Core.AutoType;
using Newtonsoft.Json;

namespace PrideZa.DAL
{
    /// <summary>
    /// Turns the JSON of one line of a legacy file (the part after its three-letter tag) back
    /// into an item. Each item keeps its own ID and its parent's ID.
    /// </summary>
    internal static class JSONConverters
    {
        public static IAccount JSONToAccount(JsonSerializer serializer, string json)
        {
            // The parameterless JSONAccount constructor starts Fields empty, so a line that omits
            // Fields gives an account with no fields. Parent is read from the line if present, but
            // it is not used here.
            var record = Deserialize<JSONAccount>(serializer, json);
            // The template is only a stub holding the ID and ShowNotes, not the full template. An
            // AutoType that is null or empty gives a configuration with no commands, and text not
            // in the stored key-command form becomes a single key command.
            return new AccountBase
            {
                ID = record.ID,
                Name = record.Name,
                ParentID = record.ParentID,
                Icon = record.Icon,
                Notes = record.Notes,
                Created = record.Created,
                Modified = record.Modified,
                AutoTypeConfig = new AutoTypeConfiguration(record.AutoType),
                Template = new TemplateBase { ID = record.TemplateID, ShowNotes = record.ShowNotes },
                Fields = record.Fields.Cast<IField>().ToList()
            };
        }

        public static IGroup JSONToGroup(JsonSerializer serializer, string json)
        {
            var record = Deserialize<JSONGroup>(serializer, json);
            return new GroupBase
            {
                ID = record.ID,
                Name = record.Name,
                ParentID = record.ParentID,
                Icon = record.Icon,
                SortIndex = record.SortIndex
            };
        }

        public static ITemplate JSONToTemplate(JsonSerializer serializer, string json)
        {
            var record = Deserialize<JSONTemplate>(serializer, json);
            return new TemplateBase
            {
                ID = record.ID,
                Name = record.Name,
                ShowNotes = record.ShowNotes,
                CanUserEdit = record.CanUserEdit,
                Fields = record.Fields.Cast<IField>().ToList()
            };
        }

        internal static List<FieldBase> CopyFields(IEnumerable<IField> fields)
        {
            // Clone must return a FieldBase, or the cast throws InvalidCastException. The copies
            // keep the record apart from the item's own field list.
            return fields.Select(f => (FieldBase)f.Clone()).ToList();
        }

        private static T Deserialize<T>(JsonSerializer serializer, string json)
        {
            // A new reader is made for each call and disposed once its one record is read. The
            // settings of the serializer passed in decide how the JSON is bound.
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                return serializer.Deserialize<T>(reader);
            }
        }
    }

    /// <summary>
    /// An account as one legacy file line; Parent holds the group's name for older readers.
    /// </summary>
    internal class JSONAccount
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Parent { get; set; }
        public string ParentID { get; set; }
        public string Icon { get; set; }
        public string Notes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public string AutoType { get; set; }
        public string TemplateID { get; set; }
        public bool ShowNotes { get; set; }
        public List<FieldBase> Fields { get; set; }

        public JSONAccount()
        {
            Fields = new List<FieldBase>();
        }

        public JSONAccount(IAccount account)
        {
            ID = account.ID;
            Name = account.Name;
            ParentID = account.ParentID;
            Icon = account.Icon;
            Notes = account.Notes;
            Created = account.Created;
            Modified = account.Modified;
            // An account with no configuration is written as null, which reads back as an empty
            // configuration.
            AutoType = account.AutoTypeConfig == null ? null : account.AutoTypeConfig.ToString();
            TemplateID = account.Template == null ? null : account.Template.ID;
            // Without a template, TemplateID is null and ShowNotes is true. Reading that back
            // gives a stub template with a null ID that shows notes.
            ShowNotes = account.Template == null || account.Template.ShowNotes;
            Fields = JSONConverters.CopyFields(account.Fields);
        }
    }

    internal class JSONGroup
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string ParentID { get; set; }
        public string Icon { get; set; }
        public int SortIndex { get; set; }

        /// <summary>
        /// The serializer uses this when reading, so every property starts at its default.
        /// </summary>
        public JSONGroup()
        {
        }

        public JSONGroup(IGroup group)
        {
            ID = group.ID;
            Name = group.Name;
            ParentID = group.ParentID;
            Icon = group.Icon;
            SortIndex = group.SortIndex;
        }
    }

    internal class JSONTemplate
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool ShowNotes { get; set; }
        public bool CanUserEdit { get; set; }
        public List<FieldBase> Fields { get; set; }

        public JSONTemplate()
        {
            Fields = new List<FieldBase>();
        }

        public JSONTemplate(ITemplate template)
        {
            ID = template.ID;
            Name = template.Name;
            ShowNotes = template.ShowNotes;
            CanUserEdit = template.CanUserEdit;
            Fields = JSONConverters.CopyFields(template.Fields);
        }
    }
}
