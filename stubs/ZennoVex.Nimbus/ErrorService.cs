// Stand-in part of the ZennoVex.Nimbus driver framework: the error factory, the message resources
// and the repeated-capability manager the framework files use.
using System;
using System.Collections.Generic;
using System.Globalization;
using Ivi.Driver;

namespace ZennoVex.Nimbus
{
    internal static class ErrorService
    {
        internal static Exception OutOfRange(string name, string value, double min, double max, bool minInclusive, bool maxInclusive)
        {
            return new OutOfRangeException(String.Format(CultureInfo.CurrentCulture,
                "The value {0} of '{1}' is out of the range {2}{3}, {4}{5}.",
                value, name, minInclusive ? "[" : "(", min, max, maxInclusive ? "]" : ")"));
        }

        internal static Exception SelectorHierarchy(string selector)
        {
            return new ArgumentException(String.Format(CultureInfo.CurrentCulture,
                "The selector '{0}' does not match the repeated capability hierarchy.", selector));
        }
    }

    internal static class NclResources
    {
        internal const string AttributeValidationFailed = "{0} validation failed for '{1}'.";
        internal const string AttributeValidationFailedWithDetails = "{0} validation failed for '{1}': {2}";
    }

    public class RepCapManager : IRepCapManager
    {
        private readonly Dictionary<string, PhysicalName> _physicalNames = new Dictionary<string, PhysicalName>();

        internal RepCapManager(string repCapName, SessionInfo session, bool useQualifiedPhysicalNames, IRepCapManager parent)
        {
            RepCapName = repCapName;
            Session = session;
            UseQualifiedPhysicalNames = useQualifiedPhysicalNames;
            Parent = parent;
        }

        internal SessionInfo Session { get; private set; }
        internal string RepCapName { get; private set; }
        internal IRepCapManager Parent { get; private set; }
        internal bool UseQualifiedPhysicalNames { get; private set; }

        string IRepCapManager.RepCapName { get { return RepCapName; } }
        IRepCapManager IRepCapManager.Parent { get { return Parent; } }
        bool IRepCapManager.UseQualifiedPhysicalNames { get { return UseQualifiedPhysicalNames; } }
        int IRepCapManager.PhysicalNameCount { get { return _physicalNames.Count; } }

        int IRepCapManager.GetNumberOfAncestors()
        {
            int count = 0;
            for (IRepCapManager parent = Parent; parent != null; parent = parent.Parent)
            {
                count++;
            }
            return count;
        }

        PhysicalName IRepCapManager.LookupPhysicalName(string fullName)
        {
            PhysicalName name;
            if (!_physicalNames.TryGetValue(fullName, out name))
            {
                name = new PhysicalName(fullName, this);
                _physicalNames.Add(fullName, name);
            }
            return name;
        }
    }
}
