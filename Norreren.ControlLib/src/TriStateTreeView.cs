using System;
using System.Collections;
using System.Windows.Forms;

namespace Norreren.ControlLib
{
	public enum CheckState
	{
		Unchecked,
		Checked,
		Indeterminate
	}

	/// <summary>
	/// A check box tree: checking a node by mouse or keyboard checks or clears all its children,
	/// and a parent whose children differ is Indeterminate. IsCheckedEventRaised tells the
	/// Before/AfterCheck handlers whether the change came from the user (true) or from the
	/// tree's own propagation or code (false).
	/// </summary>
	public class TriStateTreeView : TreeView
	{
		private Hashtable m_states = new Hashtable();
		private bool m_isCheckedEventRaised;

		public TriStateTreeView()
		{
			CheckBoxes = true;
		}

		public bool IsCheckedEventRaised
		{
			get { return m_isCheckedEventRaised; }
		}

		public CheckState GetChecked(TreeNode node)
		{
			if (m_states.ContainsKey(node))
				return (CheckState)m_states[node];
			return node.Checked ? CheckState.Checked : CheckState.Unchecked;
		}

		public void SetChecked(TreeNode node, CheckState state)
		{
			m_states[node] = state;
			bool check = state == CheckState.Checked;
			if (node.Checked != check)
				node.Checked = check;
		}

		protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
		{
			m_isCheckedEventRaised = e.Action != TreeViewAction.Unknown;
			base.OnBeforeCheck(e);
		}

		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			bool byUser = e.Action != TreeViewAction.Unknown;
			m_states[e.Node] = e.Node.Checked ? CheckState.Checked : CheckState.Unchecked;
			m_isCheckedEventRaised = byUser;
			base.OnAfterCheck(e);
			m_isCheckedEventRaised = false;
			if (byUser)
			{
				SetChildren(e.Node, e.Node.Checked);
				UpdateParents(e.Node.Parent);
			}
		}

		private void SetChildren(TreeNode node, bool check)
		{
			foreach (TreeNode child in node.Nodes)
			{
				SetChecked(child, check ? CheckState.Checked : CheckState.Unchecked);
				SetChildren(child, check);
			}
		}

		private void UpdateParents(TreeNode parent)
		{
			while (parent != null)
			{
				bool all = true, none = true;
				foreach (TreeNode child in parent.Nodes)
				{
					CheckState s = GetChecked(child);
					if (s != CheckState.Checked) all = false;
					if (s != CheckState.Unchecked) none = false;
				}
				SetChecked(parent, all ? CheckState.Checked : (none ? CheckState.Unchecked : CheckState.Indeterminate));
				parent = parent.Parent;
			}
		}
	}
}
