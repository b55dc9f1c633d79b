// Stand-in for KDTreeDLL: a small k-d tree of points with a stored value each.
using System.Collections.Generic;

namespace KDTreeDLL
{
	public class KDTreeNode
	{
		public double[] key;
		public object value;
		internal KDTreeNode left, right;

		internal KDTreeNode(double[] key, object value) { this.key = (double[])key.Clone(); this.value = value; }
	}

	public class KDTreeNodeList : List<KDTreeNode>
	{
	}

	public class KDTree
	{
		readonly int k;
		KDTreeNode root;

		public KDTree(int k) { this.k = k; }

		public void insert(double[] key, object value)
		{
			KDTreeNode node = new KDTreeNode(key, value);
			if (root == null) { root = node; return; }
			KDTreeNode cur = root;
			for (int depth = 0; ; depth++)
			{
				int axis = depth % k;
				if (key[axis] < cur.key[axis])
				{
					if (cur.left == null) { cur.left = node; return; }
					cur = cur.left;
				}
				else
				{
					if (cur.right == null) { cur.right = node; return; }
					cur = cur.right;
				}
			}
		}

		// nodes whose key equals the given key
		public KDTreeNode[] search(double[] key)
		{
			List<KDTreeNode> found = new List<KDTreeNode>();
			KDTreeNode cur = root;
			for (int depth = 0; cur != null; depth++)
			{
				if (Same(cur.key, key))
					found.Add(cur);
				cur = key[depth % k] < cur.key[depth % k] ? cur.left : cur.right;
			}
			return found.ToArray();
		}

		// the value stored with an equal key, or null
		public object find_duplicate(double[] key)
		{
			KDTreeNode[] found = search(key);
			return found.Length > 0 ? found[0].value : null;
		}

		// the node nearest to the key (an empty list for an empty tree)
		public KDTreeNodeList nearest(double[] key)
		{
			KDTreeNode best = null;
			double bestD = double.MaxValue;
			Nearest(root, key, 0, ref best, ref bestD);
			KDTreeNodeList res = new KDTreeNodeList();
			if (best != null)
				res.Add(best);
			return res;
		}

		void Nearest(KDTreeNode node, double[] key, int depth, ref KDTreeNode best, ref double bestD)
		{
			if (node == null)
				return;
			double d = 0;
			for (int i = 0; i < k; i++)
				d += (node.key[i] - key[i]) * (node.key[i] - key[i]);
			if (d < bestD) { bestD = d; best = node; }
			int axis = depth % k;
			double diff = key[axis] - node.key[axis];
			Nearest(diff < 0 ? node.left : node.right, key, depth + 1, ref best, ref bestD);
			if (diff * diff < bestD)
				Nearest(diff < 0 ? node.right : node.left, key, depth + 1, ref best, ref bestD);
		}

		bool Same(double[] a, double[] b)
		{
			for (int i = 0; i < k; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}
	}
}
