// Stand-in for the TestStand engine's interop: PropertyObject, a tree of named, typed values
// addressed by lookup strings, and PropertyNode, the node class hosts and tests build trees with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    public interface PropertyObject
    {
        string Name { get; }
        PropertyObject Parent { get; }
        PropertyObject Attributes { get; }
        bool Exists(string lookupString, int options = 0);
        string GetValString(string lookupString, int options = 0);
        double GetValNumber(string lookupString, int options = 0);
        bool GetValBoolean(string lookupString, int options = 0);
        object GetValVariant(string lookupString, int options = 0);
        void SetValString(string lookupString, int options, string newValue);
        void SetValNumber(string lookupString, int options, double newValue);
        void SetValBoolean(string lookupString, int options, bool newValue);
        void SetValStringByOffset(int arrayOffset, int options, string newValue);
        string GetFormattedValue(string lookupString, int options = 0, string formatString = "", bool useValueFormatIfDefined = false, string separator = "");
        int GetNumElements();
        PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options = 0);
        void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue);
        PropertyObject[] GetPropertyObjectElements(string lookupString, int options = 0);
        PropertyObject GetPropertyObject(string lookupString, int options = 0);
        PropertyObject[] GetSubProperties(string lookupString = "", int options = 0);
        int GetFlags(string lookupString = "", int options = 0);
        void SetFlags(string lookupString, int options, int flags);
        void NewSubProperty(string lookupString, PropertyValueTypes valueType, bool asArray, string typeNameParam, int options);
        PropertyObject EvaluateEx(string exprString, int options);
    }

    /// <summary>
    /// A container (subproperties in insertion order), an array (elements, each may have a Name) or a
    /// leaf holding a double, string or bool. Lookups hand out the stored nodes, never copies.
    /// </summary>
    public class PropertyNode : PropertyObject
    {
        /// <summary>HResult of the COMException thrown for an unknown lookup string.</summary>
        public const int UnknownName = -17306;
        /// <summary>HResult of the COMException thrown when a value has another type.</summary>
        public const int TypeMismatch = -17308;
        const int InsertIfMissing = 0x1, CaseInsensitive = 0x1000;

        readonly List<PropertyNode> children = new List<PropertyNode>();
        readonly bool isArray;
        object value;
        int flags;
        PropertyNode parent, attributes;

        public PropertyNode(string name = "", bool asArray = false)
        {
            Name = name ?? "";
            isArray = asArray;
        }

        static PropertyNode NewLeaf(object value) => new PropertyNode { value = value };

        bool IsLeaf => value != null;

        public string Name { get; protected set; }
        public PropertyObject Parent => parent;
        public PropertyObject Attributes => attributes ?? (attributes = new PropertyNode("Attributes") { parent = this });

        struct Segment
        {
            public string Name, Element;
            public int Index;
        }

        static List<Segment> Parse(string lookupString)
        {
            var segments = new List<Segment>();
            string path = lookupString ?? "";
            int i = 0;
            while (i < path.Length)
            {
                if (path[i] == '.')
                {
                    i++;
                }
                else if (path[i] == '[')
                {
                    int end = path.IndexOf(']', i);
                    string inner = end < 0 ? "" : path.Substring(i + 1, end - i - 1).Trim();
                    if (inner.Length > 1 && inner[0] == '"' && inner[inner.Length - 1] == '"')
                        segments.Add(new Segment { Element = inner.Substring(1, inner.Length - 2), Index = -1 });
                    else if (int.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index) && index >= 0)
                        segments.Add(new Segment { Index = index });
                    else
                        throw Unknown(lookupString);
                    i = end + 1;
                }
                else
                {
                    int end = path.IndexOfAny(new[] { '.', '[' }, i);
                    if (end < 0) end = path.Length;
                    segments.Add(new Segment { Name = path.Substring(i, end - i), Index = -1 });
                    i = end;
                }
            }
            return segments;
        }

        static COMException Unknown(string lookupString) =>
            new COMException($"Unknown variable or property name '{lookupString}'.", UnknownName);

        static COMException Mismatch(string lookupString) =>
            new COMException($"Type mismatch for '{lookupString}'.", TypeMismatch);

        /// <summary>The child a segment names, or null. Views override it to show other nodes.</summary>
        internal virtual PropertyNode Child(string name, bool ignoreCase)
        {
            if (isArray || IsLeaf) return null;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return children.FirstOrDefault(c => string.Equals(c.Name, name, comparison));
        }

        PropertyNode Child(Segment segment, bool ignoreCase)
        {
            if (segment.Name != null) return Child(segment.Name, ignoreCase);
            if (!isArray) return null;
            if (segment.Element == null) return segment.Index < children.Count ? children[segment.Index] : null;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return children.FirstOrDefault(c => string.Equals(c.Name, segment.Element, comparison));
        }

        void Add(Segment segment, PropertyNode child, string lookupString)
        {
            if (IsLeaf || isArray != (segment.Name == null)) throw Unknown(lookupString);
            if (segment.Name != null) child.Name = segment.Name;
            if (segment.Element != null) child.Name = segment.Element;
            while (segment.Index > children.Count)
            {
                var filler = child.IsLeaf ? NewLeaf(child.value is string ? "" : child.value is bool ? (object)false : 0.0) : new PropertyNode("", child.isArray);
                filler.parent = this;
                children.Add(filler);
            }
            child.parent = this;
            children.Add(child);
        }

        /// <summary>Follows a lookup string; creates what is missing when newLeaf is given, else returns null there.</summary>
        PropertyNode Walk(string lookupString, int options, Func<PropertyNode> newLeaf)
        {
            bool ignoreCase = (options & CaseInsensitive) != 0;
            var segments = Parse(lookupString);
            PropertyNode node = this;
            for (int s = 0; s < segments.Count; s++)
            {
                PropertyNode next = node.Child(segments[s], ignoreCase);
                if (next == null)
                {
                    if (newLeaf == null) return null;
                    next = s == segments.Count - 1 ? newLeaf() : new PropertyNode("", segments[s + 1].Name == null);
                    node.Add(segments[s], next, lookupString);
                }
                node = next;
            }
            return node;
        }

        PropertyNode Get(string lookupString, int options) => Walk(lookupString, options, null) ?? throw Unknown(lookupString);

        T Value<T>(string lookupString, int options)
        {
            var node = Get(lookupString, options);
            if (node.value is T typed) return typed;
            throw Mismatch(lookupString);
        }

        void SetValue(string lookupString, int options, object newValue)
        {
            var node = (options & InsertIfMissing) != 0 ? Walk(lookupString, options, () => NewLeaf(newValue)) : Get(lookupString, options);
            if (node.value == null || node.value.GetType() != newValue.GetType()) throw Mismatch(lookupString);
            node.value = newValue;
        }

        public bool Exists(string lookupString, int options = 0)
        {
            try
            {
                return Walk(lookupString, options, null) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetValString(string lookupString, int options = 0) => Value<string>(lookupString, options);
        public double GetValNumber(string lookupString, int options = 0) => Value<double>(lookupString, options);
        public bool GetValBoolean(string lookupString, int options = 0) => Value<bool>(lookupString, options);
        public void SetValString(string lookupString, int options, string newValue) => SetValue(lookupString, options, newValue ?? "");
        public void SetValNumber(string lookupString, int options, double newValue) => SetValue(lookupString, options, newValue);
        public void SetValBoolean(string lookupString, int options, bool newValue) => SetValue(lookupString, options, newValue);

        /// <summary>A leaf's value; for an array of strings a string[] copy, for other arrays an object[].</summary>
        public object GetValVariant(string lookupString, int options = 0)
        {
            var node = Get(lookupString, options);
            if (!node.isArray) return node.value ?? node;
            if (node.children.All(c => c.value is string)) return node.children.Select(c => (string)c.value).ToArray();
            return node.children.Select(c => c.value ?? c).ToArray();
        }

        public void SetValStringByOffset(int arrayOffset, int options, string newValue)
        {
            if (!isArray) throw Mismatch($"[{arrayOffset}]");
            if ((options & InsertIfMissing) != 0)
            {
                var leaf = NewLeaf(newValue ?? "");
                leaf.parent = this;
                children.Insert(Math.Min(Math.Max(arrayOffset, 0), children.Count), leaf);
                return;
            }
            SetValue($"[{arrayOffset}]", options, newValue ?? "");
        }

        /// <summary>
        /// formatString and useValueFormatIfDefined are ignored. Numbers always come out in
        /// invariant round-trip form, so 3.0 gives "3" and 0.1 gives "0.1". TestStand applies the
        /// given format string, or the value's own numeric format.
        /// </summary>
        public string GetFormattedValue(string lookupString, int options = 0, string formatString = "", bool useValueFormatIfDefined = false, string separator = "") =>
            Get(lookupString, options).Format(separator);

        string Format(string separator)
        {
            if (isArray) return string.Join(separator, children.Select(c => c.Format(separator)));
            switch (value)
            {
                case double number: return number.ToString("R", CultureInfo.InvariantCulture);
                case bool flag: return flag ? "True" : "False";
                case string text: return text;
                default: return "";
            }
        }

        public int GetNumElements() => children.Count;

        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options = 0) =>
            arrayOffset >= 0 && arrayOffset < children.Count ? children[arrayOffset] : throw Unknown($"[{arrayOffset}]");

        public void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue)
        {
            var node = (PropertyNode)newValue;
            bool insert = (options & InsertIfMissing) != 0;
            if (arrayOffset < 0 || arrayOffset > children.Count || (!insert && arrayOffset == children.Count)) throw Unknown($"[{arrayOffset}]");
            node.parent = this;
            if (insert)
                children.Insert(arrayOffset, node);
            else
                children[arrayOffset] = node;
        }

        public PropertyObject[] GetPropertyObjectElements(string lookupString, int options = 0) =>
            Get(lookupString, options).children.ToArray<PropertyObject>();

        public PropertyObject GetPropertyObject(string lookupString, int options = 0) => Get(lookupString, options);

        public PropertyObject[] GetSubProperties(string lookupString = "", int options = 0) =>
            Get(lookupString, options).children.ToArray<PropertyObject>();

        public int GetFlags(string lookupString = "", int options = 0) => Get(lookupString, options).flags;

        public void SetFlags(string lookupString, int options, int flags) => Get(lookupString, options).flags = flags;

        /// <summary>
        /// typeNameParam is ignored, so a named type comes out as a plain empty container, and an
        /// array gets no element type. TestStand creates an instance of the named data type.
        /// </summary>
        public void NewSubProperty(string lookupString, PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            Walk(lookupString, options, () =>
            {
                if (asArray) return new PropertyNode("", true);
                switch (valueType)
                {
                    case PropertyValueTypes.PropValType_Number: return NewLeaf(0.0);
                    case PropertyValueTypes.PropValType_String: return NewLeaf("");
                    case PropertyValueTypes.PropValType_Boolean: return NewLeaf(false);
                    default: return new PropertyNode();
                }
            });
        }

        /// <summary>Evaluates a quoted string, a number, True/False or a lookup string (case-insensitive).</summary>
        public PropertyObject EvaluateEx(string exprString, int options)
        {
            string expression = (exprString ?? "").Trim();
            if (expression.Length > 1 && expression[0] == '"' && expression[expression.Length - 1] == '"')
                return NewLeaf(expression.Substring(1, expression.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\"));
            if (double.TryParse(expression, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return NewLeaf(number);
            if (bool.TryParse(expression, out bool flag))
                return NewLeaf(flag);
            return Get(expression, options | CaseInsensitive);
        }
    }
}
