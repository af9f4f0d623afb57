/*
 * A serializable name, type and value triple. Type is held as text, not as a System.Type, and all
 * three start null.
 */
using System;
using AutoMate.Plugins;

namespace AutoMate.Plugins.Azure.Data
{
    [SerializableClass]
    public class Property
    {
        [SerializableProperty]
        public string Name { get; set; } = null;

        [SerializableProperty]
        public string Type { get; set; } = null;

        [SerializableProperty]
        public string Value { get; set; } = null;
    }
}
