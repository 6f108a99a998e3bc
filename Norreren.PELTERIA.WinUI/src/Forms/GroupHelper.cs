using System;
using System.Windows.Forms;

using Norreren.ControlLib;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Fills a group tree (each node's Tag is its PELTERIAGroup, children from SubGroupList) and
	/// finds the node of a group.
	/// </summary>
	public class GroupHelper
	{
		private GroupHelper()
		{
		}

		public static void loadTreeView(PELTERIAGroup[] groups, TriStateTreeView treeView)
		{
			treeView.Nodes.Clear();
			AddNodes(groups, treeView.Nodes);
		}

		private static void AddNodes(System.Collections.IEnumerable groups, TreeNodeCollection nodes)
		{
			if (groups == null)
				return;
			foreach (PELTERIAGroup group in groups)
			{
				TreeNode node = new TreeNode(group.Name);
				node.Tag = group;
				nodes.Add(node);
				AddNodes(group.SubGroupList, node.Nodes);
			}
		}

		/// <summary>
		/// The node whose group has the ID (or, for groups without one, the name) of the given group.
		/// </summary>
		public static TreeNode findGroupNode(PELTERIAGroup group, TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				PELTERIAGroup nodeGroup = (PELTERIAGroup)node.Tag;
				if (nodeGroup != null && (nodeGroup == group
					|| (!String.IsNullOrEmpty(group.ID) && group.ID.Equals(nodeGroup.ID))
					|| (String.IsNullOrEmpty(group.ID) && String.IsNullOrEmpty(nodeGroup.ID) && group.Name == nodeGroup.Name)))
					return node;
				TreeNode found = findGroupNode(group, node.Nodes);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
