using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Torsatra.JsonApi.Attributes;

namespace Torsatra.JsonApi
{
    public static class JsonApi
    {
        /// <summary>
        /// Sets each property carrying JsonApiAttribute from the first key matching one of its
        /// attributes. An enum takes its member by name, ignoring case; an unknown name throws.
        /// </summary>
        public static void ParseAttributes(IDictionary<string, object> json, object target, Type type)
        {
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var attribute in property.GetCustomAttributes<JsonApiAttribute>())
                {
                    var key = json.Keys.FirstOrDefault(k => string.Equals(k, attribute.Name, attribute.Comparison));
                    if (key == null)
                    {
                        continue;
                    }

                    property.SetValue(target, Convert(json[key], property.PropertyType));
                    break;
                }
            }
        }

        private static object Convert(object value, Type type)
        {
            if (!type.IsEnum)
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            var text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            var name = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new FormatException("Unknown " + type.Name + " value: " + text);
            }

            return Enum.Parse(type, name);
        }
    }
}
