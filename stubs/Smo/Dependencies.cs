// Stands in for SMO's dependency discovery (Microsoft.SqlServer.Management.Smo.DependencyWalker): walks
// the dependencies the XML description declares (dependsOn elements and foreign keys).
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
	public enum DependencyType
	{
		/// <summary>The objects an object depends on.</summary>
		Parents,
		/// <summary>The objects that depend on an object.</summary>
		Children
	}

	public class DependencyTreeNode
	{
		internal readonly List<DependencyTreeNode> Children = new List<DependencyTreeNode>();
		internal DependencyTreeNode Up;

		internal DependencyTreeNode(Urn urn)
		{
			Urn = urn;
		}

		public Urn Urn { get; }

		public bool HasChildNodes => Children.Count > 0;

		public DependencyTreeNode FirstChild => HasChildNodes ? Children[0] : null;

		public DependencyTreeNode NextSibling
		{
			get
			{
				int i = Up == null ? -1 : Up.Children.IndexOf(this);
				return i >= 0 && i + 1 < Up.Children.Count ? Up.Children[i + 1] : null;
			}
		}

		internal void Add(DependencyTreeNode child)
		{
			child.Up = this;
			Children.Add(child);
		}
	}

	/// <summary>The discovered tree: its children are the objects asked about, theirs the dependencies found.</summary>
	public sealed class DependencyTree : DependencyTreeNode
	{
		internal DependencyTree() : base(null)
		{
		}
	}

	public sealed class DependencyCollectionNode
	{
		internal DependencyCollectionNode(Urn urn)
		{
			Urn = urn;
		}

		public Urn Urn { get; }
	}

	/// <summary>A walked tree: each object once, after the objects it was found through.</summary>
	public sealed class DependencyCollection : List<DependencyCollectionNode>
	{
	}

	public sealed class DependencyWalker
	{
		/// <summary>Each object's dependencies are looked up in its own database.</summary>
		public DependencyWalker(Server server)
		{
		}

		public DependencyTree DiscoverDependencies(SqlSmoObject[] objects, DependencyType dependencyType)
		{
			DependencyTree tree = new DependencyTree();
			foreach (SqlSmoObject o in objects)
			{
				tree.Add(Discover(o.Urn.ToString(), (Database)o.Parent, dependencyType, new HashSet<string>()));
			}
			return tree;
		}

		/// <summary>Lists the tree's objects deepest first, so that each comes after the ones it leads to.</summary>
		public DependencyCollection WalkDependencies(DependencyTree tree)
		{
			DependencyCollection list = new DependencyCollection();
			HashSet<string> seen = new HashSet<string>();
			foreach (DependencyTreeNode node in tree.Children)
			{
				Walk(node, list, seen);
			}
			return list;
		}

		static void Walk(DependencyTreeNode node, DependencyCollection list, HashSet<string> seen)
		{
			foreach (DependencyTreeNode child in node.Children)
			{
				Walk(child, list, seen);
			}
			if (seen.Add(node.Urn.ToString()))
			{
				list.Add(new DependencyCollectionNode(node.Urn));
			}
		}

		// A node for urn, with a child for each object it depends on (Parents) or that depends on it
		// (Children); objects already on the path are not followed again.
		static DependencyTreeNode Discover(string urn, Database db, DependencyType dependencyType, HashSet<string> path)
		{
			DependencyTreeNode node = new DependencyTreeNode(new Urn(urn));
			if (path.Add(urn))
			{
				foreach (string next in dependencyType == DependencyType.Parents ? CatalogLoader.DependsOn(db, urn) : CatalogLoader.DependentsOf(db, urn))
				{
					node.Add(Discover(next, db, dependencyType, path));
				}
				path.Remove(urn);
			}
			return node;
		}
	}
}
