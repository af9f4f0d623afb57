// Stand-in for the host SDK's step parameters: the attributes and child objects of one step line,
// e.g. <AMAZURESTORAGE ACTIVITY="create_container" CONTAINER="c1"><MetaData Name="a" Value="b" /></AMAZURESTORAGE>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace AutoMate.Plugins
{
    public class AmlParam
    {
        private readonly XElement element;

        public AmlParam(string tag)
        {
            element = new XElement(tag.ToUpperInvariant());
        }

        private AmlParam(XElement element)
        {
            this.element = element;
        }

        /// <summary>Reads one step line.</summary>
        public static AmlParam Parse(string line)
        {
            try
            {
                return new AmlParam(XElement.Parse(line.Trim()));
            }
            catch (XmlException e)
            {
                throw new SyntaxException(e.Message);
            }
        }

        public string Tag
        {
            get { return element.Name.LocalName; }
        }

        /// <summary>Prints the step line.</summary>
        public override string ToString()
        {
            return element.ToString(SaveOptions.DisableFormatting);
        }

        private XAttribute Find(string key)
        {
            return element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, key, StringComparison.OrdinalIgnoreCase));
        }

        public bool Has(string key)
        {
            return Find(key) != null;
        }

        public string GetString(string key, string defaultValue = "")
        {
            var attribute = Find(key);
            return attribute == null ? defaultValue : attribute.Value;
        }

        public bool GetBoolean(string key, bool defaultValue = false)
        {
            return Has(key) ? ParseBoolean(GetString(key)) : defaultValue;
        }

        /// <summary>
        /// Reads an enum stored by its EnumMarkup Parameter text (or its name); an absent or
        /// unknown value gives the default, unless the value is required and absent.
        /// </summary>
        public T GetEnum<T>(string key, T defaultValue, bool required) where T : struct, Enum
        {
            var text = GetString(key);
            if (string.IsNullOrEmpty(text))
            {
                if (required) throw new MissingRequiredParameterException(key);
                return defaultValue;
            }
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var markup = field.GetCustomAttribute<EnumMarkupAttribute>();
                if (string.Equals(text, field.Name, StringComparison.OrdinalIgnoreCase)
                    || (markup != null && string.Equals(text, markup.Parameter, StringComparison.OrdinalIgnoreCase)))
                    return (T)field.GetValue(null);
            }
            return defaultValue;
        }

        /// <summary>Writes the key, whatever the value.</summary>
        public void Set(string key, object value)
        {
            var attribute = Find(key);
            if (attribute != null) attribute.Remove();
            element.Add(new XAttribute(key, Format(value)));
        }

        /// <summary>Writes the key unless the value equals the default, which leaves it out.</summary>
        public void Set(string key, object value, object defaultValue)
        {
            if (Equals(value, defaultValue))
            {
                var attribute = Find(key);
                if (attribute != null) attribute.Remove();
            }
            else
            {
                Set(key, value);
            }
        }

        /// <summary>The child objects stored as elements named after T.</summary>
        public IEnumerable<T> GetObjects<T>() where T : new()
        {
            foreach (var child in element.Elements(typeof(T).Name))
            {
                var item = new T();
                foreach (var property in SerializableProperties(typeof(T)))
                {
                    var attribute = child.Attribute(property.Name);
                    if (attribute != null)
                        property.SetValue(item, property.PropertyType == typeof(bool) ? (object)ParseBoolean(attribute.Value) : attribute.Value);
                }
                yield return item;
            }
        }

        public void AddObject<T>(T item)
        {
            var child = new XElement(typeof(T).Name);
            foreach (var property in SerializableProperties(typeof(T)))
            {
                var value = property.GetValue(item);
                if (value != null) child.Add(new XAttribute(property.Name, Format(value)));
            }
            element.Add(child);
        }

        public void RemoveObjects()
        {
            element.Elements().Remove();
        }

        private static IEnumerable<PropertyInfo> SerializableProperties(Type type)
        {
            return type.GetProperties().Where(p => p.IsDefined(typeof(SerializablePropertyAttribute), true));
        }

        private static bool ParseBoolean(string text)
        {
            text = text.Trim();
            return text.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || text.Equals("true", StringComparison.OrdinalIgnoreCase)
                || text == "1";
        }

        private static string Format(object value)
        {
            if (value == null) return string.Empty;
            if (value is bool) return (bool)value ? "YES" : "NO";
            var enumValue = value as Enum;
            if (enumValue != null)
            {
                var field = value.GetType().GetField(enumValue.ToString());
                var markup = field == null ? null : field.GetCustomAttribute<EnumMarkupAttribute>();
                return markup != null && markup.Parameter != null ? markup.Parameter : enumValue.ToString();
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
