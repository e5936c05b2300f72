using System;

namespace Torsatra.JsonApi.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class JsonApiAttribute : Attribute
    {
        public JsonApiAttribute(string name, StringComparison comparison)
        {
            Name = name;
            Comparison = comparison;
        }

        public string Name { get; private set; }
        public StringComparison Comparison { get; private set; }
    }
}
