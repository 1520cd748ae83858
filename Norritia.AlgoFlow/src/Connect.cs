using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using Norritia.Silverlight.Flow;

namespace Norritia.AlgoFlow
{
  public static class Connect
  {
    #region DependencyProperty

    /// <summary>
    /// IsVisited is a single attached property used on both nodes and links. Every traversal sets
    /// it and must clear it with ResetIsVisited before returning, or the next call starts with
    /// stale marks.
    /// </summary>
    private static readonly DependencyProperty IsVisitedProperty = DependencyProperty.RegisterAttached
      ("IsVisited", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    /// <summary>
    /// Returns false for null, so a missing element counts as unvisited.
    /// </summary>
    public static bool GetIsVisited(DependencyObject item)
    {
      if (item == null) { return false; }

      return (bool)item.GetValue(IsVisitedProperty);
    }

    public static void SetIsVisited(DependencyObject item, bool value)
    {
      if (item != null) { item.SetValue(IsVisitedProperty, value); }
    }

    /// <summary>
    /// Holds the finishing order of the directed depth-first search. It is only meaningful during
    /// IsCycleDirectedInt, which sets it back to 0 before returning.
    /// </summary>
    private static readonly DependencyProperty PostOrderNumberProperty = DependencyProperty.RegisterAttached
      ("PostOrderNumber", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static int GetPostOrderNumber(DependencyObject node)
    {
      if (node == null) { return 0; }

      return (int)node.GetValue(PostOrderNumberProperty);
    }

    public static void SetPostOrderNumber(DependencyObject node, int value)
    {
      if (node != null) { node.SetValue(PostOrderNumberProperty, value); }
    }

    private static readonly DependencyProperty ConnectedPartProperty = DependencyProperty.RegisterAttached
      ("ConnectedPart", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static int GetConnectedPart(Node node)
    {
      if (node == null) { return 0; }

      return (int)node.GetValue(ConnectedPartProperty);
    }

    public static void SetConnectedPart(Node node, int value)
    {
      if (node != null) { node.SetValue(ConnectedPartProperty, value); }
    }

    private static readonly DependencyProperty BiconnectedPartProperty = DependencyProperty.RegisterAttached
      ("BiconnectedPart", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static int GetBiconnectedPart(Node node)
    {
      if (node == null) { return 0; }

      return (int)node.GetValue(BiconnectedPartProperty);
    }

    public static void SetBiconnectedPart(Node node, int value)
    {
      if (node != null) { node.SetValue(BiconnectedPartProperty, value); }
    }

    /// <summary>
    /// A value of 0 means the node has not been reached yet. VisitArticulation therefore numbers
    /// nodes from 1, so it never gives a visited node the value 0.
    /// </summary>
    private static readonly DependencyProperty VisitOrderProperty = DependencyProperty.RegisterAttached
      ("VisitOrder", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static int GetVisitOrder(Node node)
    {
      if (node == null) { return 0; }

      return (int)node.GetValue(VisitOrderProperty);
    }

    public static void SetVisitOrder(Node node, int value)
    {
      if (node != null) { node.SetValue(VisitOrderProperty, value); }
    }

    private static readonly DependencyProperty IsArticulationProperty = DependencyProperty.RegisterAttached
      ("IsArticulation", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    public static bool GetIsArticulation(Node node)
    {
      if (node == null) { return false; }

      return (bool)node.GetValue(IsArticulationProperty);
    }

    public static void SetIsArticulation(Node node, bool value)
    {
      if (node != null) { node.SetValue(IsArticulationProperty, value); }
    }

    private static readonly DependencyProperty IsMarkedProperty = DependencyProperty.RegisterAttached
     ("IsMarked", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    public static bool GetIsMarked(Node node)
    {
      if (node == null) { return false; }

      return (bool)node.GetValue(IsMarkedProperty);
    }

    public static void SetIsMarked(Node node, bool value)
    {
      if (node != null) { node.SetValue(IsMarkedProperty, value); }
    }

    /// <summary>
    /// Marks links already placed in the Prim candidate list. Each link appears in the Links of
    /// both its end nodes, and this flag keeps it from being added twice.
    /// </summary>
    private static readonly DependencyProperty IsUsedProperty = DependencyProperty.RegisterAttached
      ("IsUsed", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    public static bool GetIsUsed(Link link)
    {
      if (link == null) { return false; }

      return (bool)link.GetValue(IsUsedProperty);
    }

    public static void SetIsUsed(Link link, bool value)
    {
      if (link != null) { link.SetValue(IsUsedProperty, value); }
    }

    private static readonly DependencyProperty CostProperty = DependencyProperty.RegisterAttached
     ("Cost", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static int GetCost(Link link)
    {
      if (link == null) { return 0; }

      return (int)link.GetValue(CostProperty);
    }

    public static void SetCost(Link link, int value)
    {
      if (link != null) { link.SetValue(CostProperty, value); }
    }

    private static readonly DependencyProperty InSpanningTreeProperty = DependencyProperty.RegisterAttached
      ("InSpanningTree", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    public static bool GetInSpanningTree(Link link)
    {
      if (link == null) { return false; }

      return (bool)link.GetValue(InSpanningTreeProperty);
    }

    public static void SetInSpanningTree(Link link, bool value)
    {
      if (link != null) { link.SetValue(InSpanningTreeProperty, value); }
    }

    private static readonly DependencyProperty InPathTreeProperty = DependencyProperty.RegisterAttached
      ("InPathTree", typeof(bool), typeof(Connect), new PropertyMetadata(false));

    public static bool GetInPathTree(Link link)
    {
      if (link == null) { return false; }

      return (bool)link.GetValue(InPathTreeProperty);
    }

    public static void SetInPathTree(Link link, bool value)
    {
      if (link != null) { link.SetValue(InPathTreeProperty, value); }
    }

    /// <summary>
    /// The link through which the node got its current best distance. The root and unreachable
    /// nodes keep null.
    /// </summary>
    private static readonly DependencyProperty InLinkProperty = DependencyProperty.RegisterAttached
      ("InLink", typeof(Link), typeof(Connect), new PropertyMetadata(null));

    public static void SetInLink(Node node, Link value)
    {
      if (node != null) { node.SetValue(InLinkProperty, value); }
    }

    public static Link GetInLink(Node node)
    {
      if (node == null) { return null; }

      return (Link)node.GetValue(InLinkProperty);
    }

    /// <summary>
    /// NotInList means the node was never reached. NowInList is set both when a node is queued and
    /// when it is taken from the queue.
    /// </summary>
    public enum ShortedPathStatus
    {
      NotInList,
      NowInList,
      WasInList
    }

    private static readonly DependencyProperty StatusProperty = DependencyProperty.RegisterAttached
      ("Status", typeof(ShortedPathStatus), typeof(Connect),
       new PropertyMetadata(ShortedPathStatus.NotInList));

    public static ShortedPathStatus GetStatus(Node node)
    {
      if (node == null) { return ShortedPathStatus.NotInList; }

      return (ShortedPathStatus)node.GetValue(StatusProperty);
    }

    public static void SetStatus(Node node, ShortedPathStatus value)
    {
      if (node != null) { node.SetValue(StatusProperty, value); }
    }

    /// <summary>
    /// Shortest known distance from the root, as a sum of link Cost values. It keeps the reset
    /// value 0 for nodes the search never reaches.
    /// </summary>
    private static readonly DependencyProperty DistProperty = DependencyProperty.RegisterAttached
     ("Dist", typeof(int), typeof(Connect), new PropertyMetadata(0));

    public static void SetDist(Node node, int value)
    {
      if (node != null) { node.SetValue(DistProperty, value); }
    }

    public static int GetDist(Node node)
    {
      if (node == null) { return 0; }

      return (int)node.GetValue(DistProperty);
    }

    #endregion

    /// <summary>
    /// Judges whether a network has a directed acyclic graph or not.
    /// </summary>
    /// <param name="nodes">A network that has links. Its links are directed.</param>
    /// <returns>Returns true if the network has a directed acyclic graph.</returns>
    public static bool IsDirectedAcyclicGraph(IEnumerable<Node> nodes)
    {
      return !IsCycleDirected(nodes);
    }

    /// <summary>
    /// Judges whether a network is an acyclic graph or not.
    /// </summary>
    /// <param name="nodes">A network that has links. Its links are not directed.</param>
    /// <returns>Returns true if the network is an acyclic graph.</returns>
    public static bool IsAcyclicGraph(IEnumerable<Node> nodes)
    {
      return IsAcyclicGraphInt(nodes);
    }

    /// <summary>
    /// Judges whether a certain node takes a closed iterate path on a network.
    /// </summary>
    /// <param name="nodes">A network that has links. Its links are not directed.</param>
    /// <param name="node">A node that you want to examine if it is along core closed iterate path or not.</param>
    /// <returns>Returns true if a certain node takes a closed iterate path.</returns>
    public static bool IsCycle(IEnumerable<Node> nodes, Node node)
    {
      return IsCycleInt(nodes, node);
    }

    /// <summary>
    /// Judges whether a network has a directed cycle or not.
    /// </summary>
    /// <param name="nodes">A network that has links. Its links are directed.</param>
    /// <returns>Returns true if the network has a directed cycle.</returns>
    public static bool IsCycleDirected(IEnumerable<Node> nodes)
    {
      return IsCycleDirectedInt(nodes);
    }

    /// <summary>
    /// Get nodes in connected part including the node.
    /// (If a network is not bi-connected, it has more than one connected part.)
    /// </summary>
    /// <param name="nodes">A network that has links.</param>
    /// <param name="node">A certain node that is assumed to be included by a part to be returned.</param>
    /// <returns>Nodes in a connected part. If you want to resolve connected parts in a network,
    /// you can utilize this method repeatedly.</returns>
    public static List<Node> GetConnectedPart(IEnumerable<Node> nodes, Node node)
    {
      return GetConnectedPartInt(nodes, node);
    }

    /// <summary>
    /// Resolve if a network has connected part(s) or not.
    /// This method resolves connected parts in a certain network.
    /// (If a network is not bi-connected, it has more than one connected part.)
    /// </summary>
    /// <param name="nodes">A network that has links.</param>
    /// <returns>Returns one starting node for each connected part of the network.</returns>
    public static List<Node> SeparateConnectedParts(IEnumerable<Node> nodes)
    {
      return SeparateConnectedPartsInt(nodes);
    }

    /// <summary>
    /// Get articulation points of a network.
    /// If a network has articulation points, it is not bi-connected.
    /// Each connected part in a network is composed of bi-connected parts.
    /// Articulation points are shareholders of bi-connected parts.
    /// </summary>
    /// <param name="nodes">A network that has links.</param>
    /// <returns>Collection of articulation points in a network.</returns>
    public static List<Node> GetArticulationPoints(IEnumerable<Node> nodes)
    {
      return GetArticulationPointsInt(nodes);
    }

    /// <summary>
    /// Resolve if a network has bi-connected part(s) or not.
    /// This method resolves bi-connected parts in a certain network.
    /// </summary>
    /// <param name="nodes">A network that has links.</param>
    public static void SeparateBiconnectedParts(IEnumerable<Node> nodes)
    {
      SeparateBiconnectedPartsInt(nodes);
    }

    /// <summary>
    /// Find a minimum spanning tree in a network.
    /// </summary>
    /// <param name="nodes">A network that has links. The links have costs in Cost attached property.</param>
    /// <param name="root">A origin of spanning tree.</param>
    public static void FindSpanningTree(IEnumerable<Node> nodes, Node root)
    {
      FindSpanningTreeInt(nodes, root);
    }

    /// <summary>
    /// Find shortest path tree in a network.
    /// </summary>
    /// <param name="nodes">A network that has links. The links have costs in Cost attached property.</param>
    /// <param name="root">A root of shortest path tree.</param>
    public static void FindShortestPath(IEnumerable<Node> nodes, Node root)
    {
      FindShortestPathInt(nodes, root);
    }

    private static bool IsAcyclicGraphInt(IEnumerable<Node> nodes)
    {
      // The result starts as true and turns false as soon as one component reports a cycle.
      bool ret = true;

      // Visit nodes. If only one node is visited again, Node have a cycle.

      foreach (Node node in nodes)
      {
        if (GetIsVisited(node) == false)
        {
          // VisitIsAcyclicGraph returns true when it finds a cycle, which is the opposite of this
          // method's result.
          if (VisitIsAcyclicGraph(node))
          {
            ret = false;
            break;
          }
        }
      }

      ResetIsVisited(nodes);

      return ret;
    }

    private static bool IsCycleInt(IEnumerable<Node> nodes, Node node)
    {
      // The result is true only when a cycle passes through node itself; a cycle elsewhere in
      // the part reachable from node does not count.
      bool ret = VisitIsCycle(node, node);

      ResetIsVisited(nodes);

      return ret;
    }

    /// <summary>
    /// Undirected depth-first search from node that returns true when it comes back to target
    /// over a link that it has not walked yet. Loops are ignored, as in VisitIsAcyclicGraph.
    /// </summary>
    private static bool VisitIsCycle(Node node, Node target)
    {
      SetIsVisited(node, true);

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst && !GetIsVisited(link))
        {
          SetIsVisited(link, true);
          Node other = (link.Org == node) ? link.Dst : link.Org;

          if (other == target || (!GetIsVisited(other) && VisitIsCycle(other, target)))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Undirected depth-first search that returns true on the first cycle it finds. Links are
    /// marked as they are walked, so going back over the link just used is not counted. Reaching an
    /// already visited node through an unmarked link closes a cycle.
    /// </summary>
    private static bool VisitIsAcyclicGraph(Node node)
    {
      bool ret = false;

      SetIsVisited(node, true);

      // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.
      // A loop must have a cycle. Since this detector cannot find any cycle if a loop is in a network,
      // It ignores loops.

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst && !GetIsVisited(link))
        {
          SetIsVisited(link, true);
          // Links are treated as undirected: the other end is whichever endpoint is not the
          // current node.
          Node other = (link.Org == node) ? link.Dst : link.Org;

          if (GetIsVisited(other))
          {
            ret = true;
          }
          else
          {
            ret = VisitIsAcyclicGraph(other);
          }

          if (ret == true)
          {
            // Acyclic graph is already discounted. No need to continue search.
            // This condition setting is to save unnecessary loop which is ensured that acyclic graph is discounted.

            break;
          }
        }
      }

      return ret;
    }

    private static bool IsCycleDirectedInt(IEnumerable<Node> nodes)
    {
      bool ret = false;

      // Step 1

      int postOrderNumber = 0;

      // Step 1 gives every node a post-order number, restarting the search from each node not yet
      // reached.
      foreach (Node node in nodes)
      {
        if (GetIsVisited(node) == false)
        {
          VisitIsCycleDirected(node, ref postOrderNumber);
        }
      }

      // Step 2

      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          // In post-order a node finishes after everything reachable from it, so a forward link
          // Org to Dst normally has Dst lower than Org. Dst higher means Dst was still open when
          // Org finished, which is a back link and so a directed cycle. For example, for A to B
          // and B to A, starting at A gives B 0 and A 1, and the link B to A has 1 greater than 0.
          if (link.Org != link.Dst && GetPostOrderNumber(link.Dst) > GetPostOrderNumber(link.Org))
          {
            ret = true;
            break;
          }
        }

        if (ret == true)
        {
          break;
        }
      }

      // Both resets are required, because the next call relies on nodes starting unvisited and at
      // 0.
      ResetIsVisited(nodes);
      ResetPostOrderNumber(nodes);

      return ret;
    }

    private static void VisitIsCycleDirected(Node node, ref int postOrderNumber)
    {
      SetIsVisited(node, true);

      foreach (Link link in node.Links)
      {
        // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.
        // "link.Org == node" in the foreach loop is intended to ensure that original node is not changed.

        if (link.Org != link.Dst && link.Org == node && !GetIsVisited(link))
        {
          // Condition "!link.GetIsVisited()" in the foreach loop is intended to remove the condition
          // "meaningless cross edge" proved by Mr. Tarjan.
          // "meaningless cross edge: The startpoint of a cross edge is the startpoint of another cross edges,
          // So the startpoint of this cross edge is unnecessary."

          SetIsVisited(link, true);
          Node other = link.Dst;

          if (!GetIsVisited(other))
          {
            VisitIsCycleDirected(other, ref postOrderNumber);
          }
        }
      }

      // This replacement of postOrderNumber into ref type is to increment the original variable in IsCycleDirectedInt.
      // If simple int type is arranged to this method, increment postOrderNumber++ seems to work well.
      // However IsCycleDirectedInt is refreshing nodes and the value of postOrderNumber are not renewed actually.

      SetPostOrderNumber(node, postOrderNumber++);
    }

    private static List<Node> GetConnectedPartInt(IEnumerable<Node> nodes, Node node)
    {
      List<Node> connectedNodes = new List<Node>();

      // Visit nodes and add them to connectedNodes.

      VisitConnectedPart(connectedNodes, node);

      // The visited marks are cleared, so repeated calls for different nodes start fresh.
      ResetIsVisited(nodes);

      return connectedNodes;
    }

    /// <summary>
    /// Nodes are collected in depth-first order, and the start node comes first.
    /// </summary>
    private static void VisitConnectedPart(List<Node> connectedNodes, Node node)
    {
      SetIsVisited(node, true);
      connectedNodes.Add(node);

      foreach (Link link in node.Links)
      {
        // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.

        if (link.Org != link.Dst && !GetIsVisited(link))
        {
          SetIsVisited(link, true);
          Node other = (link.Org == node) ? link.Dst : link.Org;

          if (!GetIsVisited(other))
          {
            VisitConnectedPart(connectedNodes, other);
          }
        }
      }
    }

    private static List<Node> SeparateConnectedPartsInt(IEnumerable<Node> nodes)
    {
      // Part numbers start at 0, which is also the reset value. Part 0 is a real part, not
      // "unassigned".
      ResetConnectedPart(nodes);

      List<Node> detectedNodes = new List<Node>();

      int connectedPartCount = 0;

      // Visit nodes. Count of times of visit is the number of nodes in network.

      int visitedCount = 0;
      int nodesCount = nodes.Count();

      // Each pass of the outer loop finds one unvisited node, floods its part and breaks, so the
      // foreach starts again. The loop ends once every node has been counted by visitedCount.
      while (visitedCount < nodesCount)
      {
        foreach (Node node in nodes)
        {
          if (GetIsVisited(node) == false)
          {
            // One representative per part is returned. It is the first unvisited node in
            // enumeration order.
            detectedNodes.Add(node);

            VisitSeparateConnectedParts(node, connectedPartCount, ref visitedCount);

            connectedPartCount++;

            break;
          }
        }
      }

      ResetIsVisited(nodes);

      return detectedNodes;
    }

    /// <summary>
    /// Unlike VisitConnectedPart, this walks through links without marking them; the node marks
    /// alone stop revisits.
    /// </summary>
    private static void VisitSeparateConnectedParts(Node node, int connectedPartCount, ref int visitedCount)
    {
      SetIsVisited(node, true);
      SetConnectedPart(node, connectedPartCount);

      visitedCount++;

      // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst)
        {
          Node other = (link.Org == node) ? link.Dst : link.Org;

          if (!GetIsVisited(other))
          {
            VisitSeparateConnectedParts(other, connectedPartCount, ref visitedCount);
          }
        }
      }
    }

    /// <summary>
    /// Running SeparateConnectedPartsInt first gives one root per connected part, so every part
    /// gets its own depth-first search.
    /// </summary>
    private static List<Node> GetArticulationPointsInt(IEnumerable<Node> nodes)
    {
      List<Node> detectedNodes = new List<Node>();

      // Resolve if a network has connected part(s) or not.

      List<Node> startNodes = SeparateConnectedPartsInt(nodes);

      // Initialize VisitOrder values of nodes.

      ResetIsArticulation(nodes);
      // VisitOrder must be 0 on every node, because 0 is how VisitArticulation detects an
      // unvisited node.
      ResetVisitOrder(nodes);

      // Search each connected part from its start node.

      foreach (Node startNode in startNodes)
      {
        // Visit numbering restarts at 1 for each connected part.
        int count = 0;
        VisitArticulation(startNode, ref count, detectedNodes, true);
      }

      ResetIsVisited(nodes);

      return detectedNodes;
    }

    /// <summary>
    /// Depth-first search that returns the lowest visit order reachable from the subtree of node
    /// through one non-tree link. A non-root node is an articulation point when some child's
    /// returned value is not below the node's own order, because that child cannot reach above the
    /// node.
    /// </summary>
    private static int VisitArticulation(
      Node node, ref int visitedCount, List<Node> articulationNodes, bool isRoot)
    {
      bool root = isRoot;
      // Children are visited with isRoot false, and only this frame keeps the root flag in root.
      isRoot = false;

      visitedCount++;

      SetVisitOrder(node, visitedCount);

      int minVisitOrder = GetVisitOrder(node);

      int childCount = 0;

      // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst)
        {
          Node other = (link.Org == node) ? link.Dst : link.Org;

          if (GetVisitOrder(other) == 0)
          {
            childCount++;

            int v = VisitArticulation(other, ref visitedCount, articulationNodes, isRoot);

            // minVisitOrder is retreived to minimun value of v, node.VisitOrder and child v.VisitNumber.

            if (v < minVisitOrder)
            {
              minVisitOrder = v;
            }

            // For the root this test always holds, since nothing is numbered below it. The root is
            // therefore added here and possibly removed after the loop. The IsArticulation check
            // keeps a node from being added once per qualifying child.
            if (v >= GetVisitOrder(node) && !GetIsArticulation(node))
            {
              /// Be careful!
              // Root node is initialized in GetArticulationPointsInt (instead of IsCutPoint in TreeBiconnect.cs).
              // So root is always included by "detectedNodes". Root has to be treated as a exception.
              // In this case "!node.IsRoot()".
              // If this node has two children, this node is at least uppler than children.
              // NOT node.Check.VisitNumber but v>=myOrder.
              // In some case root and v>=myOrder are true vice versa.
              // In this case root-node is not included in "detectedNodes".
              // If v>=myOrder is the first result, root is included in "detectedNodes" silmutaneousle.)

              articulationNodes.Add(node);

              SetIsArticulation(node, true);
            }
          }
          else if (GetVisitOrder(other) < minVisitOrder) { minVisitOrder = GetVisitOrder(other); }
        }
      }

      // Root node is always included by "detectedNodes" since this method is called from root recursively.
      // (Exprained above.)
      // Root node is discounted by this code when it has no sufficient children.
      // (Root node has no sufficient children; means root node has less than two children means
      // root node does not standing between any nodes.)

      if (root && childCount <= 1)
      {
        articulationNodes.Remove(node);

        SetIsArticulation(node, false);
      }

      return minVisitOrder;
    }

    private static void SeparateBiconnectedPartsInt(IEnumerable<Node> nodes)
    {
      // Detect articulation points.

      List<Node> articulationNodes = GetArticulationPointsInt(nodes);

      // Part numbers start at 1, and articulation points keep the reset value 0. They belong to
      // several parts, so they get no part of their own.
      int biconnectedPartCount = 0;

      // Visit nodes. Last time of visit does not differ from count of nodes, minus count of articulation points.

      int visitedCount = 0;

      ResetBiconnectedPart(nodes);

      int nodesCount = nodes.Count();

      // Articulation points are never visited, so the loop ends once all other nodes have been
      // numbered.
      while (visitedCount < nodesCount - articulationNodes.Count)
      {
        foreach (Node node in nodes)
        {
          if (GetIsVisited(node) == false && !GetIsArticulation(node))
          {
            biconnectedPartCount++;

            VisitSeparateBiconnectedParts(node, ref biconnectedPartCount, ref visitedCount);

            break;
          }
        }
      }

      ResetIsVisited(nodes);
    }

    private static void VisitSeparateBiconnectedParts(Node node, ref int biconnectedPartCount, ref int visitedCount)
    {
      visitedCount++;

      SetIsVisited(node, true);
      SetBiconnectedPart(node, biconnectedPartCount);

      // Condition "link.Org != link.Dst" in the foreach loop is intended to remove loops.

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst)
        {
          Node other = (link.Org == node) ? link.Dst : link.Org;

          // Traversal does not pass through articulation points. This is what separates the parts
          // that meet at them.
          if (GetIsVisited(other) == false && !GetIsArticulation(other))
          {
            VisitSeparateBiconnectedParts(other, ref biconnectedPartCount, ref visitedCount);
          }
        }
      }
    }

    /// <summary>
    /// Prim's algorithm grows a tree from root, and only the part reachable from root gets
    /// InSpanningTree links. Cost is read as 0 when it was never set.
    /// </summary>
    private static void FindSpanningTreeInt(IEnumerable<Node> nodes, Node root)
    {
      if (root == null) { return; }

      // Algorithm which finds minimum spanning tree.
      // This code scans all nodes and links according to Prim's algorithm.

      ResetInSpanningTree(nodes);
      ResetIsMarked(nodes);
      ResetIsUsed(nodes);

      List<Link> linkList = new List<Link>();

      // Marked nodes are the ones already in the tree.
      SetIsMarked(root, true);

      Node node = root;

      while (true)
      {
        // Links of the node just added become candidates. Candidates from earlier nodes stay in
        // linkList.
        foreach (Link link in node.Links)
        {
          // "link.Org != link.Dst" is to remove loops.

          if (link.Org != link.Dst && !GetIsUsed(link))
          {
            linkList.Add(link);

            SetIsUsed(link, true);
          }
        }

        int minLinkIndex = -1;
        int costMin = Int32.MaxValue;

        int i = 0;

        while (i < linkList.Count)
        {
          Link link = linkList[i];

          // If Org is already in the tree, the candidate end is Dst; otherwise it is Org.
          Node nextNode = (GetIsMarked(link.Org) == true) ? link.Dst : link.Org;

          if (GetIsMarked(nextNode) == true)
          {
            // A link whose both ends are in the tree would close a cycle, so it is dropped. i is
            // not advanced because RemoveAt shifts the next link into position i.
            linkList.RemoveAt(i);
          }
          else
          {
            // Strict less than keeps the first of equally cheap links in list order.
            if (GetCost(link) < costMin)
            {
              minLinkIndex = i;
              costMin = GetCost(link);
              // node tracks the far end of the cheapest link so far, and it becomes the next node
              // added to the tree.
              node = nextNode;
            }

            i++;
          }
        }

        // No candidate leads to an unmarked node, so every node reachable from root is in the
        // tree.
        if (minLinkIndex < 0) { return; }

        Link minLink = linkList[minLinkIndex];
        SetInSpanningTree(minLink, true);
        linkList.RemoveAt(minLinkIndex);

        SetIsMarked(node, true);
      }
    }

    /// <summary>
    /// Dijkstra's algorithm using a plain list as the queue, with a linear scan for the smallest
    /// distance. Cost values are summed as int.
    /// </summary>
    private static void FindShortestPathInt(IEnumerable<Node> nodes, Node root)
    {
      if (root == null) { return; }

      // Algorithm which finds a shortest path tree.

      // This code scans all nodes according to Dijkstra method and create a shortest path tree.
      // InLink is the most important property here; Since the structure is tree, each node has only one InLink.

      ResetInPathTree(nodes);
      ResetDist(nodes);
      ResetStatus(nodes);
      ResetInLink(nodes);

      List<Node> nodeList = new List<Node>();
      nodeList.Add(root);

      SetDist(root, 0);
      SetInLink(root, null);

      // Retrieve the smallest node in memory (nodeList).

      int dist = 0;

      // Each pass removes the queued node with the smallest Dist and relaxes its links.
      while (nodeList.Count > 0)
      {
        int distMin = Int32.MaxValue;
        int minIndex = -1;

        for (int i = 0; i < nodeList.Count; i++)
        {
          dist = GetDist(nodeList[i]);

          // Strict less than picks the first node of equal distance in list order.
          if (dist < distMin)
          {
            minIndex = i;
            distMin = dist;
          }
        }

        Node nearestNode = nodeList[minIndex];
        nodeList.RemoveAt(minIndex);

        SetStatus(nearestNode, ShortedPathStatus.NowInList);

        foreach (Link link in nearestNode.Links)
        {
          // "link.Org != link.Dst" is to remove loops.

          if (link.Org != link.Dst)
          {
            Node other = (link.Org == nearestNode) ? link.Dst : link.Org;

            // The first time a node is reached, it is queued with a tentative distance. For
            // example, if the removed node has distance 1 and the link costs 3, the neighbour gets
            // 4.
            if (GetStatus(other) == ShortedPathStatus.NotInList)
            {
              nodeList.Add(other);

              SetStatus(other, ShortedPathStatus.NowInList);
              SetDist(other, distMin + GetCost(link));
              SetInLink(other, link);
            }
            else if (GetStatus(other) == ShortedPathStatus.NowInList)
            {
              dist = distMin + GetCost(link);

              // A shorter route replaces both the distance and the tree link. For example, a
              // stored 4 becomes 3 if a removed node at distance 2 reaches it over a link of cost
              // 1.
              if (dist < GetDist(other))
              {
                SetDist(other, dist);
                SetInLink(other, link);
              }
            }
          }
        }
      }

      // Source code to resolve paths is here.

      foreach (Node node in nodes)
      {
        Link link = GetInLink(node);

        if (link != null) { SetInPathTree(link, true); }
      }
    }

    /// <summary>
    /// Clears both nodes and their links, since the traversals mark both.
    /// </summary>
    private static void ResetIsVisited(IEnumerable<Node> nodes)
    {
      // Reset Node.IsVisited and Link.IsVisited values.

      foreach (Node node in nodes)
      {
        SetIsVisited(node, false);

        foreach (Link link in node.Links)
        {
          SetIsVisited(link, false);
        }
      }
    }

    private static void ResetVisitOrder(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetVisitOrder(node, 0);
      }
    }

    private static void ResetPostOrderNumber(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetPostOrderNumber(node, 0);
      }
    }

    private static void ResetConnectedPart(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetConnectedPart(node, 0);
      }
    }

    private static void ResetBiconnectedPart(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetBiconnectedPart(node, 0);
      }
    }

    private static void ResetIsArticulation(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetIsArticulation(node, false);
      }
    }

    private static void ResetIsMarked(IEnumerable<Node> nodes)
    {
      // Reset Node.IsMarked values.

      foreach (Node node in nodes)
      {
        SetIsMarked(node, false);
      }
    }

    private static void ResetCost(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        // Search all nodes.

        foreach (Link link in node.Links)
        {
          // Search all links of each node.

          SetCost(link, 0);
        }
      }
    }

    private static void ResetInSpanningTree(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        // Reset Link.InSpanningTree.

        foreach (Link link in node.Links)
        {
          SetInSpanningTree(link, false);
        }
      }
    }

    private static void ResetIsUsed(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        // Reset Link.IsUsed.

        foreach (Link link in node.Links)
        {
          SetIsUsed(link, false);
        }
      }
    }

    private static void ResetInPathTree(IEnumerable<Node> nodes)
    {
      // Reset Link.InPathTree.

      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          SetInPathTree(link, false);
        }
      }
    }

    private static void ResetDist(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetDist(node, 0);
      }
    }

    private static void ResetStatus(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetStatus(node, ShortedPathStatus.NotInList);
      }
    }

    private static void ResetInLink(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetInLink(node, null);
      }
    }
  }
}
