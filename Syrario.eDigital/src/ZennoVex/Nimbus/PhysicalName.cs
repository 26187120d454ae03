/*
 * Parses a colon-separated physical name for a repcap manager, requires its segment count to match
 * the manager's number of ancestors, and links it to the parent manager's entry for the text
 * before the last colon. Qualified forms put the repcap name and "!!" before each level's name.
 */
using System;

namespace ZennoVex.Nimbus
{
	internal class PhysicalName
	{
		internal PhysicalName(string fullName, IRepCapManager manager)
		{
			if (fullName == null) throw new ArgumentNullException("fullName");
			if (manager == null) throw new ArgumentNullException("manager");
			
			FullName = fullName;
			Manager = manager;
			Index = manager.PhysicalNameCount;

			// For "A:B" the depth is 1, so the manager needs exactly one ancestor and a parent;
			// Name becomes "B" and "A" is looked up in the parent.
			string[] names = fullName.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			int depth = names.Length - 1;

			if (depth != Manager.GetNumberOfAncestors())
			{
				throw ErrorService.SelectorHierarchy(fullName);
			}

			if (depth > 0)
			{
				if (Manager.Parent == null)
				{
					throw ErrorService.SelectorHierarchy(fullName);
				}
				int lastColon = fullName.LastIndexOf(':');
				Name = fullName.Substring(lastColon + 1);
				string parentName = fullName.Substring(0, lastColon);
				Parent = Manager.Parent.LookupPhysicalName(parentName);
			}
			else
			{
				if (Manager.Parent != null)
				{
					throw ErrorService.SelectorHierarchy(fullName);
				}
				Name = names[0];
			}

			QualifiedName = Manager.RepCapName  + "!!" + Name;
			// With repcap "Pin", Name "B" and a parent whose QualifiedFullName is "Site!!A", this
			// gives "Site!!A:Pin!!B".
			QualifiedFullName = Parent == null ? QualifiedName : Parent.QualifiedFullName + ':' + QualifiedName;
		}


		internal string Name { get; private set; }
		internal string ExportedName { get {return Manager.UseQualifiedPhysicalNames ? QualifiedName : Name; } }
		internal int Index { get; private set; }
		internal string FullName { get; private set; }
		internal IRepCapManager Manager { get; private set; }
		internal string QualifiedName { get; private set; }
		internal string QualifiedFullName { get; private set; }
		internal PhysicalName Parent { get; private set; }
	}
}
