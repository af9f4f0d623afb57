// Stand-in for the host SDK's metadata attributes: they only carry what the plug-in declares; the
// runner reads Action.Tag and Activity.Id/BelongsTo/BinderType to find a step's classes.
using System;

namespace AutoMate.Plugins
{
    public enum ActionTypeValue { Cloud }

    public enum LicenseType { Desktop }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionMetadataAttribute : Attribute
    {
        public int HelpId { get; set; }
        public ActionTypeValue Type { get; set; }
        public Type ResourceClass { get; set; }
        public string TitleResource { get; set; }
        public string DescriptionResource { get; set; }
        public string KeywordsResource { get; set; }
        public string LicenseId { get; set; }
        public LicenseType LicenseNeeded { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionAttribute : Attribute
    {
        public string Tag { get; set; }
        public Type DefaultActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityMetadataAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
        public int HelpId { get; set; }
        public string LabelResource { get; set; }
        public string TitleResource { get; set; }
        public string CategoryResource { get; set; }
        public string KeywordsResource { get; set; }
        public bool CreatesSession { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Id { get; set; }
        public Type BelongsTo { get; set; }
        public Type BinderType { get; set; }
        public string DefaultAttribute { get; set; }
    }

    /// <summary>Marks a class whose objects a step stores as child elements.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializableClassAttribute : Attribute
    {
    }

    /// <summary>Marks a property stored as an attribute of a child element.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializablePropertyAttribute : Attribute
    {
    }
}

namespace AutoMate
{
    /// <summary>The label and the stored text (Parameter) of an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMarkupAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
        public string LabelResource { get; set; }
        public string Parameter { get; set; }
    }
}
