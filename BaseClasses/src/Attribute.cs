using System;

namespace BaseClasses
{
    /// <summary>
    /// One attribute of an HTML tag. Value is null when the attribute has no value, and Delim is
    /// the quote character that enclosed the value, or '\0' when it was unquoted.
    /// </summary>
    public class Attribute : ICloneable
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public char Delim { get; set; }

        public Attribute()
        {
        }

        public Attribute(string pName, string pValue, char pDelim)
        {
            Name = pName;
            Value = pValue;
            Delim = pDelim;
        }

        public object Clone()
        {
            return new Attribute(Name, Value, Delim);
        }
    }
}
