/*
 * A tree node that wraps an IHHCNode in its Tag and takes its text from the wrapped node's
 * NodeText. When the wrapped node is a profile list, the Tag is treated as HHCDBSettings and a
 * child is added for each sync profile, built through this same constructor. NodeType is read from
 * the wrapped object, while NodeText returns the tree node's own Text.
 */
using System.Windows.Forms;
using System.IO.Ports;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.WinUI.Forms;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.WinUI.ColumnStyles;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	internal class PELTERIATreeNode : TreeNode, IHHCNode
	{
		public PELTERIATreeNode(IHHCNode oNode)
		{
			this.Tag = oNode;
			this.Text = oNode.NodeText;
			if (oNode.NodeType == PELTERIANodeType.ProfileList)
			{
				// The cast throws InvalidCastException if a ProfileList node is not an
				// HHCDBSettings.
				LoadProfileNodes((HHCDBSettings)Tag);
			}
		}
		private void LoadProfileNodes(HHCDBSettings dbSettings)
		{
			for (int i = 0; i < dbSettings.SyncProfilesList.Count; i++)
			{
				// Each child wraps a Clone of the profile rather than the list entry itself.
				PELTERIATreeNode node = new PELTERIATreeNode((SyncProfile)dbSettings.SyncProfilesList[i].Clone());
				this.Nodes.Add(node);
			}
		}
		#region IHHCNode Members
		public string NodeText
		{
			get
			{
				// Returns the node's current Text, which can differ from the wrapped node's
				// NodeText once the node is renamed.
				return Text;
			}
		}

		public PELTERIANodeType NodeType
		{
			get
			{
				return ((IHHCNode)Tag).NodeType;
			}
		}
		#endregion
	}

}
