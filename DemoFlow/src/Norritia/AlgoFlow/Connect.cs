namespace Norritia.AlgoFlow
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using Norritia.WPF.Flow;

  /// <summary>
  /// Class containing static method for graph algorithms.
  /// </summary>
  public static class Connect
  {
    /// <summary>
    /// Dependency property for visited.
    /// </summary>
    private static readonly DependencyProperty IsVisitedProperty =
        DependencyProperty.RegisterAttached("IsVisited", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for postorder number.
    /// </summary>
    private static readonly DependencyProperty PostOrderNumberProperty =
        DependencyProperty.RegisterAttached("PostOrderNumber", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));
    /// <summary>
    /// Dependency property for connected part.
    /// </summary>
    private static readonly DependencyProperty ConnectedPartProperty =
        DependencyProperty.RegisterAttached("ConnectedPart", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));
    /// <summary>
    /// Dependency property for biconnected part.
    /// </summary>
    private static readonly DependencyProperty BiconnectedPartProperty =
        DependencyProperty.RegisterAttached("BiconnectedPart", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));
    /// <summary>
    /// Dependency property for visit order.
    /// </summary>
    private static readonly DependencyProperty VisitOrderProperty =
        DependencyProperty.RegisterAttached("VisitOrder", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));
    /// <summary>
    /// Dependency property for articulation.
    /// </summary>
    private static readonly DependencyProperty IsArticulationProperty =
        DependencyProperty.RegisterAttached("IsArticulation", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for marked.
    /// </summary>
    private static readonly DependencyProperty IsMarkedProperty =
        DependencyProperty.RegisterAttached("IsMarked", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for used.
    /// </summary>
    private static readonly DependencyProperty IsUsedProperty =
        DependencyProperty.RegisterAttached("IsUsed", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for cost.
    /// </summary>
    private static readonly DependencyProperty CostProperty =
        DependencyProperty.RegisterAttached("Cost", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));
    /// <summary>
    /// Dependency property for in spanning tree.
    /// </summary>
    private static readonly DependencyProperty IsInSpanningTreeProperty =
        DependencyProperty.RegisterAttached("IsInSpanningTree", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for in path tree
    /// </summary>
    private static readonly DependencyProperty IsInPathTreeProperty =
        DependencyProperty.RegisterAttached("IsInPathTree", typeof(bool), typeof(Connect), new FrameworkPropertyMetadata(false, null));
    /// <summary>
    /// Dependency property for in link.
    /// </summary>
    private static readonly DependencyProperty InLinkProperty =
        DependencyProperty.RegisterAttached("InLink", typeof(Link), typeof(Connect), new FrameworkPropertyMetadata(null));
    /// <summary>
    /// Dependency property for status.
    /// </summary>
    private static readonly DependencyProperty StatusProperty =
        DependencyProperty.RegisterAttached("Status", typeof(ShortedPathStatus), typeof(Connect), new FrameworkPropertyMetadata(ShortedPathStatus.NotInList, null));
    /// <summary>
    /// Dependency property for distance.
    /// </summary>
    private static readonly DependencyProperty DistProperty =
        DependencyProperty.RegisterAttached("Dist", typeof(int), typeof(Connect), new FrameworkPropertyMetadata(0, null));

    #region Dependency Properties

    /// <summary>
    /// Checks whether the node is visited.
    /// </summary>
    /// <param name="item">Node to check.</param>
    /// <returns>True if the node is visited.</returns>
    public static bool GetIsVisited(DependencyObject item)
    {
      // A null item reads as the property default, so null nodes and links need no check by the
      // callers.
      if (item == null)
      {
        return false;
      }
      else
      {
        return (bool)item.GetValue(IsVisitedProperty);
      }
    }

    /// <summary>
    /// set whether node has been visited or not.
    /// </summary>
    /// <param name="item">Node to be set.</param>
    /// <param name="value">Whether visited true, otherwise false.</param>
    public static void SetIsVisited(DependencyObject item, bool value)
    {
      // A null item is ignored, so the setters and the reset methods never throw on null.
      if (item != null)
      {
        item.SetValue(IsVisitedProperty, value);
      }
    }

    /// <summary>
    /// Set the order in which a node was visited.
    /// </summary>
    /// <param name="node">Node to set node visit order.</param>
    /// <param name="value">Value of visited order.</param>
    public static void SetPostOrderNumber(DependencyObject node, int value)
    {
      if (node != null)
      {
        node.SetValue(PostOrderNumberProperty, value);
      }
    }

    /// <summary>
    /// Get the visited order of a node.
    /// </summary>
    /// <param name="node">Node to obtain the value.</param>
    /// <returns>Node visit order.</returns>
    public static int GetPostOrderNumber(DependencyObject node)
    {
      if (node == null)
      {
        return 0;
      }
      else
      {
        return (int)node.GetValue(PostOrderNumberProperty);
      }
    }

    /// <summary>
    /// Set the number of the connected part to a node.
    /// </summary>
    /// <param name="node">Node to set connected peace.</param>
    /// <param name="value">Connected part number.</param>
    public static void SetConnectedPart(Node node, int value)
    {
      if (node != null)
      {
        node.SetValue(ConnectedPartProperty, value);
      }
    }

    /// <summary>
    /// Get the number of the connected part to a node.
    /// </summary>
    /// <param name="node">Node to get the connected part number.</param>
    /// <returns>ConnectedPart No.</returns>
    public static int GetConnectedPart(Node node)
    {
      if (node == null)
      {
        return 0;
      }
      else
      {
        return (int)node.GetValue(ConnectedPartProperty);
      }
    }

    /// <summary>
    /// Set the number of the biconnected part to a node.
    /// </summary>
    /// <param name="node">Node to set biconnected part number.</param>
    /// <param name="value">Biconnected art number.</param>
    public static void SetBiconnectedPart(Node node, int value)
    {
      if (node != null)
      {
        node.SetValue(BiconnectedPartProperty, value);
      }
    }

    /// <summary>
    /// Get the number of the biconnected part to a node.
    /// </summary>
    /// <param name="node">Node to set biconnected part number.</param>
    /// <returns>Biconnected artnumber.</returns>
    public static int GetBiconnectedPart(Node node)
    {
      if (node == null)
      {
        return 0;
      }
      else
      {
        return (int)node.GetValue(BiconnectedPartProperty);
      }
    }

    /// <summary>
    /// Set the order in which a node was visited.
    /// </summary>
    /// <param name="node">Node to set visit order.</param>
    /// <param name="value">Visit order value.</param>
    public static void SetVisitOrder(Node node, int value)
    {
      if (node != null)
      {
        node.SetValue(VisitOrderProperty, value);
      }
    }

    /// <summary>
    /// Get the order in which a node was visited.
    /// </summary>
    /// <param name="node">Node to get the value.</param>
    /// <returns>Visit order value.</returns>
    public static int GetVisitOrder(Node node)
    {
      if (node == null)
      {
        return 0;
      }
      else
      {
        return (int)node.GetValue(VisitOrderProperty);
      }
    }

    /// <summary>
    /// Set if the node is an articulation node.
    /// </summary>
    /// <param name="node">Node to set.</param>
    /// <param name="value">Articulated node true, otherwise false.</param>
    public static void SetIsArticulation(Node node, bool value)
    {
      if (node != null)
      {
        node.SetValue(IsArticulationProperty, value);
      }
    }

    /// <summary>
    /// Get if the node is an articulation node.
    /// </summary>
    /// <param name="node">Node to get.</param>
    /// <returns>Articulted node true, otherwise false.</returns>
    public static bool GetIsArticulation(Node node)
    {
      if (node == null)
      {
        return false;
      }
      else
      {
        return (bool)node.GetValue(IsArticulationProperty);
      }
    }

    /// <summary>
    /// Set if the node is under consideration.
    /// </summary>
    /// <param name="node">Node to set mark.</param>
    /// <param name="value">Marked node true, otherwise false.</param>
    public static void SetIsMarked(Node node, bool value)
    {
      if (node != null)
      {
        node.SetValue(IsMarkedProperty, value);
      }
    }

    /// <summary>
    /// Get if the node is under consideration.
    /// </summary>
    /// <param name="node">Node to get mark.</param>
    /// <returns>Returns true if it's a maked node.</returns>
    public static bool GetIsMarked(Node node)
    {
      if (node == null)
      {
        return false;
      }
      else
      {
        return (bool)node.GetValue(IsMarkedProperty);
      }
    }

    /// <summary>
    /// Set whether the link has been used.
    /// </summary>
    /// <param name="link">Link to set use.</param>
    /// <param name="value">True if the link has been used.</param>
    public static void SetIsUsed(Link link, bool value)
    {
      if (link != null)
      {
        link.SetValue(IsUsedProperty, value);
      }
    }

    /// <summary>
    /// Get whether the link has been used.
    /// </summary>
    /// <param name="link">Link to get use.</param>
    /// <returns>True if the link has been used.</returns>
    public static bool GetIsUsed(Link link)
    {
      if (link == null)
      {
        return false;
      }
      else
      {
        return (bool)link.GetValue(IsUsedProperty);
      }
    }

    /// <summary>
    /// Set the cost of a link.
    /// </summary>
    /// <param name="link">Link to set the cost.</param>
    /// <param name="value">Link cost</param>
    public static void SetCost(Link link, int value)
    {
      if (link != null)
      {
        link.SetValue(CostProperty, value);
      }
    }

    /// <summary>
    /// Get the cost of a link.
    /// </summary>
    /// <param name="link">Link to know the cost.</param>
    /// <returns>Link cost.</returns>
    public static int GetCost(Link link)
    {
      if (link == null)
      {
        return 0;
      }
      else
      {
        return (int)link.GetValue(CostProperty);
      }
    }

    /// <summary>
    /// Set whether the link is in the spanning tree.
    /// </summary>
    /// <param name="link">Link to set spanning tree.</param>
    /// <param name="value">True if it's in spanning tree ,otherwise false.</param>
    public static void SetIsInSpanningTree(Link link, bool value)
    {
      if (link != null)
      {
        link.SetValue(IsInSpanningTreeProperty, value);
      }
    }

    /// <summary>
    /// Get whether the link is in the spanning tree.
    /// </summary>
    /// <param name="link">Link to get info from.</param>
    /// <returns>Returns true if it's in spanning tree , otherwise false.</returns>
    public static bool GetIsInSpanningTree(Link link)
    {
      if (link == null)
      {
        return false;
      }
      else
      {
        return (bool)link.GetValue(IsInSpanningTreeProperty);
      }
    }

    /// <summary>
    /// Set if the link is in the shortest path tree.
    /// </summary>
    /// <param name="link">Link to set shortest path.</param>
    /// <param name="value">True if it's a shortest path link, otherwise false.</param>
    public static void SetIsInPathTree(Link link, bool value)
    {
      if (link != null)
      {
        link.SetValue(IsInPathTreeProperty, value);
      }
    }

    /// <summary>
    /// Get if the link is in the shortest path tree.
    /// </summary>
    /// <param name="link">Link to get info on shortest path.</param>
    /// <returns>Returns true if it's a shortest path</returns>
    public static bool GetIsInPathTree(Link link)
    {
      if (link == null)
      {
        return false;
      }
      else
      {
        return (bool)link.GetValue(IsInPathTreeProperty);
      }
    }

    /// <summary>
    /// Sets the input link of a node.
    /// </summary>
    /// <param name="node">The node to set an input link.</param>
    /// <param name="value">The link to input.</param>
    public static void SetInLink(Node node, Link value)
    {
      if (node != null)
      {
        node.SetValue(InLinkProperty, value);
      }
    }

    /// <summary>
    /// Gets the input link of a node.
    /// </summary>
    /// <param name="node">The node to get an input link.</param>
    /// <returns>The link.</returns>
    public static Link GetInLink(Node node)
    {
      if (node == null)
      {
        return null;
      }
      else
      {
        return (Link)node.GetValue(InLinkProperty);
      }
    }

    /// <summary>
    /// Set the shortest path status of the node.
    /// </summary>
    /// <param name="node">Node to set the status.</param>
    /// <param name="value">Status value.</param>
    public static void SetStatus(Node node, ShortedPathStatus value)
    {
      if (node != null)
      {
        node.SetValue(StatusProperty, value);
      }
    }

    /// <summary>
    /// Gets the shortest path status of the node.
    /// </summary>
    /// <param name="node">Node to get the status.</param>
    /// <returns>Status value.</returns>
    public static ShortedPathStatus GetStatus(Node node)
    {
      if (node == null)
      {
        return ShortedPathStatus.NotInList;
      }
      else
      {
        return (ShortedPathStatus)node.GetValue(StatusProperty);
      }
    }

    /// <summary>
    /// Set the distance from the starting node.
    /// </summary>
    /// <param name="node">Destination node.</param>
    /// <param name="value">Distance value.</param>
    public static void SetDist(Node node, int value)
    {
      if (node != null)
      {
        node.SetValue(DistProperty, value);
      }
    }

    /// <summary>
    /// Get the distance from the starting node.
    /// </summary>
    /// <param name="node">Destination node.</param>
    /// <returns>Distance.</returns>
    public static int GetDist(Node node)
    {
      if (node == null)
      {
        return 0;
      }
      else
      {
        return (int)node.GetValue(DistProperty);
      }
    }
    #endregion

    #region Public method
    /// <summary>
    /// Prepares nodes and links for a graph algorithm: the local Tag value of each item is saved and replaced by a working object. End restores the original Tag.
    /// </summary>
    /// <param name="nodes">Nodes to be processed.</param>
    /// <param name="links">Links to be processed.</param>
    public static void Begin(IEnumerable<Node> nodes, IEnumerable<Link> links)
    {
      // save tag of nodes
      foreach (Node node in nodes)
      {
        // The local value is saved as read, so End can put back exactly what was set, including no
        // local value at all.
        Vertex vertex = new Vertex();
        vertex.Tag = node.ReadLocalValue(FrameworkElement.TagProperty);
        node.SetValue(FrameworkElement.TagProperty, vertex);
      }

      // save tag of links
      foreach (Link link in links)
      {
        Edge edge = new Edge();
        edge.Tag = link.ReadLocalValue(FrameworkElement.TagProperty);
        link.SetValue(FrameworkElement.TagProperty, edge);
      }
    }

    /// <summary>
    /// Restores the original Tag of the nodes and links after processing a graph algorithm.
    /// </summary>
    /// <param name="nodes">The processed node.</param>
    /// <param name="links">The processed link.</param>
    public static void End(IEnumerable<Node> nodes, IEnumerable<Link> links)
    {
      // return tag of nodes
      foreach (Node node in nodes)
      {
        // End must get the same nodes and links that Begin was given; an item not prepared by
        // Begin throws on this cast.
        Vertex vertex = (Vertex)node.ReadLocalValue(FrameworkElement.TagProperty);
        node.SetValue(FrameworkElement.TagProperty, vertex.Tag);
      }

      // return tag of link
      foreach (Link link in links)
      {
        Edge edge = (Edge)link.ReadLocalValue(FrameworkElement.TagProperty);
        link.SetValue(FrameworkElement.TagProperty, edge.Tag);
      }
    }

    /// <summary>
    /// Determines whether a directed acyclic graph.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <returns>Returns true if directed acyclic graph.</returns>
    public static bool IsDirectedAcyclicGraph(IEnumerable<Node> nodes)
    {
      return !IsCycleDirected(nodes);
    }

    /// <summary>
    /// Determines whether an acyclic graph.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <returns>Returns true if acyclic graph.</returns>
    public static bool IsAcyclicGraph(IEnumerable<Node> nodes)
    {
      return IsAcyclicGraphInt(nodes);
    }

    /// <summary>
    /// Determine whether a cycle.
    /// </summary>
    /// <param name="nodes">group of nodes.</param>
    /// <param name="node">Judged node.</param>
    /// <returns>Returns true if a cycle is reachable from the node.</returns>
    public static bool IsCycle(IEnumerable<Node> nodes, Node node)
    {
      return IsCycleInt(nodes, node);
    }

    /// <summary>
    /// Determines whether the directed graph contains a cycle.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <returns>Returns true if the graph contains a directed cycle.</returns>
    public static bool IsCycleDirected(IEnumerable<Node> nodes)
    {
      return IsCycleDirectedInt(nodes);
    }

    /// <summary>
    /// Generate a list of the related nodes.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <param name="node">The starting node.</param>
    /// <returns>List of nodes.</returns>
    public static List<Node> GetConnectedPart(IEnumerable<Node> nodes, Node node)
    {
      return GetConnectedPartInt(nodes, node);
    }

    /// <summary>
    /// Separate the connected parts.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <returns>List of the starting node of each connected part.</returns>
    public static List<Node> SeparateConnectedParts(IEnumerable<Node> nodes)
    {
      return SeparateConnectedPartsInt(nodes);
    }

    /// <summary>
    /// Generate a list of articulated points.
    /// </summary>
    /// <param name="nodes">The node to be judated.</param>
    /// <returns>List of articulated points.</returns>
    public static List<Node> GetArticulationPoints(IEnumerable<Node> nodes)
    {
      return GetArticulationPointsInt(nodes);
    }

    /// <summary>
    /// Separate the biconnected parts.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    public static void SeparateBiconnectedParts(IEnumerable<Node> nodes)
    {
      SeparateBiconnectedPartsInt(nodes);
    }

    /// <summary>
    /// Find a spanning tree.
    /// </summary>
    /// <param name="nodes">The node to be judged.</param>
    /// <param name="root">The root node.</param>
    public static void FindSpanningTree(IEnumerable<Node> nodes, Node root)
    {
      FindSpanningTreeInt(nodes, root);
    }

    /// <summary>
    /// Find the shortest path from starting point to other nodes.
    /// </summary>
    /// <param name="nodes">node to judged.</param>
    /// <param name="root">The starting point.</param>
    public static void FindShortestPath(IEnumerable<Node> nodes, Node root)
    {
      FindShortestPathInt(nodes, root);
    }
    #endregion

    #region Private method
    /// <summary>
    /// Determine of whether the graph is acyclic.
    /// </summary>
    /// <param name="nodes">group of nodes to be judged.</param>
    /// <returns>Return true if it doesn't include cycles.</returns>
    private static bool IsAcyclicGraphInt(IEnumerable<Node> nodes)
    {
      bool isAcyclicGraph = true;
      foreach (Node node in nodes)
      {
        // Each unvisited node starts a new search, so every connected part is checked; the loop
        // stops at the first cycle found.
        if (!GetIsVisited(node))
        {
          if (VisitIsAcyclicGraph(node))
          {
            isAcyclicGraph = false;
            break;
          }
        }
      }
      // The visited flags on nodes and links are cleared so later algorithms start from false.
      ResetIsVisited(nodes);

      return isAcyclicGraph;
    }

    /// <summary>
    /// Check whether a cycle is reachable from the node provided.
    /// </summary>
    /// <param name="nodes">Node group.</param>
    /// <param name="node">Nodes to be judged.</param>
    /// <returns>Returns true if a cycle is found.</returns>
    private static bool IsCycleInt(IEnumerable<Node> nodes, Node node)
    {
      // Only the part reachable from the node is searched; the flags of all given nodes are still
      // cleared afterwards.
      bool isCycle = VisitIsAcyclicGraph(node);
      ResetIsVisited(nodes);

      return isCycle;
    }
    /// <summary>
    /// Search for a cycle by depth first search.
    /// </summary>
    /// <param name="node">The node to be judged</param>
    /// <returns>True if a cycle was found, otherwise false.</returns>
    private static bool VisitIsAcyclicGraph(Node node)
    {
      bool isCycle = false;
      // find unvisited link
      SetIsVisited(node, true);
      foreach (Link link in node.Links)
      {
        // Links, not only nodes, are marked visited so the link back to the node just left is not
        // taken for a cycle; a self-loop is skipped and never counts as a cycle.
        if (link.Org != link.Dst && !GetIsVisited(link))
        {
          SetIsVisited(link, true);
          Node otherNode;

          // find the other node of link
          if (link.Org == node)
          {
            otherNode = link.Dst;
          }
          else
          {
            otherNode = link.Org;
          }

          // visited check
          if (GetIsVisited(otherNode))
          {
            isCycle = true;
          }
          else
          {
            isCycle = VisitIsAcyclicGraph(otherNode);
          }

          if (isCycle)
          {
            // escape from loop
            break;
          }
        }
      }
      return isCycle;
    }

    /// <summary>
    /// Determine whether the directed graph contains a cycle.
    /// </summary>
    /// <param name="nodes">Conducted a search node</param>
    /// <returns>True if the graph contains a directed cycle.</returns>
    private static bool IsCycleDirectedInt(IEnumerable<Node> nodes)
    {
      bool isCycle = false;
      int postOrderNumber = 0;

      foreach (Node node in nodes)
      {
        if (!GetIsVisited(node))
        {
          VisitIsCycleDirected(node, ref postOrderNumber);
        }
      }

      // This loop reads all links of all nodes, so every link from one node to another is
      // compared, including links reached through either end.
      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          if (link.Org != link.Dst)
          {
            // comparison of PostOrderNumber
            if (GetPostOrderNumber(link.Dst) > GetPostOrderNumber(link.Org))
            {
              isCycle = true;
              break;
            }
          }
        }
        if (isCycle)
        {
          break;
        }
      }
      ResetIsVisited(nodes);
      ResetPostOrderNumber(nodes);

      return isCycle;
    }

    /// <summary>
    /// Number the nodes in postorder by a directed depth first search.
    /// </summary>
    /// <param name="node">The node to be Judges</param>
    /// <param name="postOrderNumber">PostOrder order</param>
    private static void VisitIsCycleDirected(Node node, ref int postOrderNumber)
    {
      // follow the unvisited outgoing links to child nodes that have not been visited
      SetIsVisited(node, true);
      foreach (Link link in node.Links)
      {
        // Only outgoing links are followed, so the search respects link direction; self-loops are
        // skipped and never count as a cycle.
        if (link.Org != link.Dst && link.Org == node && !GetIsVisited(link))
        {
          // link is not a self-loop and not visited
          SetIsVisited(link, true);

          Node otherNode = link.Dst;
          // if the node is not visited, visit the next node
          if (!GetIsVisited(otherNode))
          {
            VisitIsCycleDirected(otherNode, ref postOrderNumber);
          }
        }
      }
      // set that end of node visit to order number
      SetPostOrderNumber(node, postOrderNumber++);
    }

    /// <summary>
    /// Get the list of nodes of relevant parts.
    /// </summary>
    /// <param name="nodes">Node group of concerned.</param>
    /// <param name="node">Starting node.</param>
    /// <returns>List of nodes.</returns>
    private static List<Node> GetConnectedPartInt(IEnumerable<Node> nodes, Node node)
    {
      List<Node> connectedNodes = new List<Node>();
      VisitConnectedPart(connectedNodes, node);
      ResetIsVisited(nodes);

      return connectedNodes;
    }

    /// <summary>
    /// Visit the connected part.
    /// </summary>
    /// <param name="connectedNodes">List of connected nodes.</param>
    /// <param name="node">Noe to be visited.</param>
    private static void VisitConnectedPart(List<Node> connectedNodes, Node node)
    {
      SetIsVisited(node, true);
      connectedNodes.Add(node);
      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst && !GetIsVisited(link))
        {
          SetIsVisited(link, true);
          Node otherNode;
          if (link.Org == node)
          {
            otherNode = link.Dst;
          }
          else
          {
            otherNode = link.Org;
          }
          // not visited nodes, call next Node visit
          if (!GetIsVisited(otherNode))
          {
            VisitConnectedPart(connectedNodes, otherNode);
          }
        }
      }
    }

    /// <summary>
    /// Number the connected parts of the nodes.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    /// <returns>List of the starting node of each connected part.</returns>
    private static List<Node> SeparateConnectedPartsInt(IEnumerable<Node> nodes)
    {
      // Parts are numbered from 0, so a node in the first part and a node that was never reached
      // both read 0.
      ResetConnectedPart(nodes);

      List<Node> startNodes = new List<Node>();

      int connectedPartCount = 0;
      int visitedCount = 0;
      int nodesCount = nodes.Count();
      // Each pass starts one search at the first unvisited node and then restarts the foreach; the
      // loop ends once the searches have counted every node. A node whose links lead outside the
      // given nodes can raise the count past the total, and a node listed twice is counted once,
      // so then the loop never ends.
      while (visitedCount < nodesCount)
      {
        foreach (Node node in nodes)
        {
          if (!GetIsVisited(node))
          {
            startNodes.Add(node);
            // call recursive method from node not visited
            VisitSeparateConnectedParts(node, connectedPartCount, ref visitedCount);
            // process the next number
            connectedPartCount++;
            break;
          }
        }
      }
      ResetIsVisited(nodes);

      return startNodes;
    }

    /// <summary>
    /// Visit the separated connected nodes.
    /// </summary>
    /// <param name="node">Node to be visited.</param>
    /// <param name="connectedPartCount">The number of procedure connection.</param>
    /// <param name="visitedCount">The number of node that has been visited.</param>
    private static void VisitSeparateConnectedParts(Node node, int connectedPartCount, ref int visitedCount)
    {
      SetIsVisited(node, true);
      SetConnectedPart(node, connectedPartCount);
      visitedCount++;
      foreach (Link link in node.Links)
      {
        // No visited flag is kept on links here, so every link is followed and only node flags
        // stop the recursion.
        if (link.Org != link.Dst)
        {
          Node otherNode;
          if (link.Org == node)
          {
            otherNode = link.Dst;
          }
          else
          {
            otherNode = link.Org;
          }
          if (!GetIsVisited(otherNode))
          {
            VisitSeparateConnectedParts(otherNode, connectedPartCount, ref visitedCount);
          }
        }
      }
    }

    /// <summary>
    /// Generate a list of articulated points.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    /// <returns>List of the articulated point.</returns>
    private static List<Node> GetArticulationPointsInt(IEnumerable<Node> nodes)
    {
      List<Node> articulationNodes = new List<Node>();
      // The start nodes give one depth-first root per connected part, so each part is searched
      // once; this call also resets IsVisited when it returns.
      List<Node> startNodes = SeparateConnectedPartsInt(nodes);
      ResetIsArticulation(nodes);
      ResetVisitOrder(nodes);

      int visitedCount;
      foreach (Node node in startNodes)
      {
        // The counter restarts per connected part, and the VisitOrder values left by the previous
        // part are not 0, so the search never crosses into it.
        visitedCount = 0;
        VisitArticulation(node, ref visitedCount, articulationNodes, true);
      }
      ResetIsVisited(nodes);

      return articulationNodes;
    }

    /// <summary>
    /// Explore the articulated point.
    /// </summary>
    /// <param name="node">Node to search.</param>
    /// <param name="visitedCount">Node that has been visited.</param>
    /// <param name="articulationNodes">List of the articulated point.</param>
    /// <param name="isRoot">Whether root node or not.</param>
    /// <returns>Lowest VisitOrder value reachable from the node.</returns>
    private static int VisitArticulation(Node node, ref int visitedCount, List<Node> articulationNodes, bool isRoot)
    {
      // Only the first call for each start node passes true; the flag is cleared before the
      // recursive calls so children are never treated as roots.
      bool isRootNode = isRoot;
      isRoot = false;
      visitedCount++;
      SetVisitOrder(node, visitedCount);
      int lowestVisitOrder = GetVisitOrder(node);
      int childrenCount = 0;

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst)
        {
          Node otherNode;
          if (link.Org == node)
          {
            otherNode = link.Dst;
          }
          else
          {
            otherNode = link.Org;
          }
          // VisitOrder 0 marks an unvisited node, which is why ResetVisitOrder runs before the
          // search and why the counter is incremented before the first number is given, so numbers
          // start at 1.
          if (GetVisitOrder(otherNode) == 0)
          {
            // count the child node
            childrenCount++;
            int visitOrder = VisitArticulation(otherNode, ref visitedCount, articulationNodes, isRoot);

            // keep the minimum value
            if (visitOrder < lowestVisitOrder)
            {
              lowestVisitOrder = visitOrder;
            }
            // the child's subtree cannot reach above this node
            if (visitOrder >= GetVisitOrder(node))
            {
              // Register parents node as articulated point
              if (!GetIsArticulation(node))
              {
                articulationNodes.Add(node);
              }
              SetIsArticulation(node, true);
            }
          }
          else
          {
            // 'other node' has already been visited, so 'link' is a backward link
            // set the minimum value if the 'other node' is the minimum value
            if (GetVisitOrder(otherNode) < lowestVisitOrder)
            {
              lowestVisitOrder = GetVisitOrder(otherNode);
            }
          }
        }
      }

      // The root of a depth-first tree has nothing above it, so the child check above always flags
      // it; it counts as an articulation point only with two or more children, so the flag is
      // cleared here when it has at most one.
      if (isRootNode && childrenCount <= 1)
      {
        // The root node is an articulated point only if it has two or more children.
        articulationNodes.Remove(node);
        SetIsArticulation(node, false);
      }

      return lowestVisitOrder;
    }

    /// <summary>
    /// Number the biconnected parts of the nodes.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    private static void SeparateBiconnectedPartsInt(IEnumerable<Node> nodes)
    {
      List<Node> articulationNodes = GetArticulationPointsInt(nodes);
      int biconnectedPartCount = 0;
      int visitedCount = 0;

      ResetBiconnectedPart(nodes);
      int nodesCount = nodes.Count();
      // Articulation points are never visited in this pass, so the loop waits only for the other
      // nodes; with every node an articulation point the loop does not run at all.
      while (visitedCount < nodesCount - articulationNodes.Count)
      {
        foreach (Node node in nodes)
        {
          // Call the method recursively from not-visited nodes that are not articulated points
          if (!GetIsVisited(node) && !GetIsArticulation(node))
          {
            // process the next number
            biconnectedPartCount++;
            VisitSeparateBiconnectedParts(node, ref biconnectedPartCount, ref visitedCount);
            break;
          }
        }
      }

      ResetIsVisited(nodes);
    }

    /// <summary>
    /// Visit the not-articulated node.
    /// </summary>
    /// <param name="node">Node to be visited.</param>
    /// <param name="biconnectedPartCount">The number of the biconnected part.</param>
    /// <param name="visitedCount">The number of node that has been visited.</param>
    private static void VisitSeparateBiconnectedParts(Node node, ref int biconnectedPartCount, ref int visitedCount)
    {
      visitedCount++;
      SetIsVisited(node, true);
      SetBiconnectedPart(node, biconnectedPartCount);

      foreach (Link link in node.Links)
      {
        if (link.Org != link.Dst)
        {
          Node otherNode;
          if (link.Org == node)
          {
            otherNode = link.Dst;
          }
          else
          {
            otherNode = link.Org;
          }
          // Articulation points block the search, so each part holds the non-articulation nodes
          // connected without passing through one of them.
          if (!GetIsVisited(otherNode) && !GetIsArticulation(otherNode))
          {
            VisitSeparateBiconnectedParts(otherNode, ref biconnectedPartCount, ref visitedCount);
          }
        }
      }
    }

    /// <summary>
    /// Find a spanning tree.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    /// <param name="root">Root node for searching the spanning tree.</param>
    private static void FindSpanningTreeInt(IEnumerable<Node> nodes, Node root)
    {
      if (root == null)
      {
        return;
      }

      ResetInSpanningTree(nodes);
      ResetIsMarked(nodes);
      ResetIsUsed(nodes);

      List<Link> compareLinks = new List<Link>();

      SetIsMarked(root, true);
      Node node = root;

      // Prim's method: each round adds the links of the newest marked node and then takes the
      // cheapest link that leads to an unmarked node.
      while (true)
      {
        // add a link
        foreach (Link link in node.Links)
        {
          // IsUsed keeps a link from entering the candidate list twice when both its ends become
          // marked.
          if (link.Org != link.Dst && !GetIsUsed(link))
          {
            compareLinks.Add(link);
            SetIsUsed(link, true);
          }
        }

        int minLinkIndex = -1;
        int minCost = int.MaxValue;
        for (int i = 0; i < compareLinks.Count; i++)
        {
          Link link = compareLinks[i];
          Node farNode;
          // A link in the list has at least one marked end; farNode is the end across from a marked
          // end.
          if (GetIsMarked(link.Org))
          {
            farNode = link.Dst;
          }
          else
          {
            farNode = link.Org;
          }

          // delete in the finished node
          if (GetIsMarked(farNode))
          {
            compareLinks.RemoveAt(i);
            i--;
            continue;
          }

          // recording of minimum value
          if (GetCost(link) < minCost)
          {
            minLinkIndex = i;
            minCost = GetCost(link);
            // node carries the far end of the cheapest link so far; it becomes the node whose
            // links are added next round.
            node = farNode;
          }
        }

        // No usable link is left, so the tree covers every node reachable from the root and the
        // method ends.
        if (minLinkIndex < 0)
        {
          return;
        }
        else
        {
          Link link = compareLinks[minLinkIndex];
          SetIsInSpanningTree(link, true);
          compareLinks.RemoveAt(minLinkIndex);

          SetIsMarked(node, true);
        }
      }
    }

    /// <summary>
    /// Find the shortest path.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    /// <param name="root">The starting point for searching the shortest path.</param>
    private static void FindShortestPathInt(IEnumerable<Node> nodes, Node root)
    {
      if (root == null)
      {
        return;
      }

      ResetInPathTree(nodes);
      ResetDist(nodes);
      ResetStatus(nodes);
      ResetInLink(nodes);
      List<Node> listedNodes = new List<Node>();
      listedNodes.Add(root);
      SetDist(root, 0);
      // The root keeps a null input link, which is how it is told apart in the final pass.
      SetInLink(root, null);
      int dist = 0;

      // Dijkstra's method: each round takes the listed node with the lowest distance and settles
      // it. Costs are assumed non-negative, since a settled node is never changed again.
      while (listedNodes.Count > 0)
      {
        int minDist = int.MaxValue;
        int min = -1;
        for (int i = 0; i < listedNodes.Count; i++)
        {
          dist = GetDist(listedNodes[i]);
          if (dist < minDist)
          {
            min = i;
            minDist = dist;
          }
        }
        Node nearestNode = listedNodes[min];
        listedNodes.RemoveAt(min);
        // NowInList here marks the node as settled because it is no longer in the list; later
        // links to it fall through both branches below and never change its distance.
        SetStatus(nearestNode, ShortedPathStatus.NowInList);

        // Update the distance of the nodes connected to the nearest node
        foreach (Link link in nearestNode.Links)
        {
          if (link.Org != link.Dst)
          {
            // obtain a node connected to a link
            Node nextNode;
            if (link.Org == nearestNode)
            {
              nextNode = link.Dst;
            }
            else
            {
              nextNode = link.Org;
            }
            // A node reached the first time gets the distance through this link and the link as
            // its input link.
            if (GetStatus(nextNode) == ShortedPathStatus.NotInList)
            {
              // The status check before adding keeps each node in the list at most once.
              listedNodes.Add(nextNode);
              SetStatus(nextNode, ShortedPathStatus.NowInList);
              SetDist(nextNode, minDist + GetCost(link));
              SetInLink(nextNode, link);
            }
            else if (GetStatus(nextNode) == ShortedPathStatus.NowInList)
            {
              // For example, nearestNode at distance 4 and a link of cost 3 give 7; a node listed at
              // 9 is lowered to 7 and its input link replaced.
              dist = minDist + GetCost(link);
              if (dist < GetDist(nextNode))
              {
                SetDist(nextNode, dist);
                SetInLink(nextNode, link);
              }
            }
          }
        }
      }

      // Flag the input links as part of the path tree.
      Link inLink;
      // Every node reached except the root has one input link, so these links form a tree rooted
      // at the start node.
      foreach (Node node in nodes)
      {
        inLink = GetInLink(node);
        if (inLink != null)
        {
          SetIsInPathTree(inLink, true);
        }
      }
    }

    /// <summary>
    /// Visit flags reset.
    /// </summary>
    /// <param name="nodes">Target node group.</param>
    private static void ResetIsVisited(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetIsVisited(node, false);
        foreach (Link link in node.Links)
        {
          SetIsVisited(link, false);
        }
      }
    }

    /// <summary>
    /// Set value to VisitOrder of the node.
    /// </summary>
    /// <param name="nodes">Target node.</param>
    private static void ResetVisitOrder(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetVisitOrder(node, 0);
      }
    }

    /// <summary>
    /// Set value to PostOrderNumber of the node.
    /// </summary>
    /// <param name="nodes">Node to set value.</param>
    private static void ResetPostOrderNumber(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetPostOrderNumber(node, 0);
      }
    }

    /// <summary>
    /// Set value to ConnectedPart of the node.
    /// </summary>
    /// <param name="nodes">Node to set value.</param>
    private static void ResetConnectedPart(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetConnectedPart(node, 0);
      }
    }

    /// <summary>
    /// Set value to BiconnectedPart of the node.
    /// </summary>
    /// <param name="nodes">Node to set value.</param>
    private static void ResetBiconnectedPart(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetBiconnectedPart(node, 0);
      }
    }

    /// <summary>
    /// Set value to IsArticulation of the node.
    /// </summary>
    /// <param name="nodes">Node to set value.</param>
    private static void ResetIsArticulation(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetIsArticulation(node, false);
      }
    }

    /// <summary>
    /// Set value to IsMarked of the node.
    /// </summary>
    /// <param name="nodes">Node to set value.</param>
    private static void ResetIsMarked(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetIsMarked(node, false);
      }
    }

    /// <summary>
    /// Reset the cost that is set for the link.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetCost(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          SetCost(link, 0);
        }
      }
    }

    /// <summary>
    /// Reset the spanning tree flag of the links.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetInSpanningTree(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          SetIsInSpanningTree(link, false);
        }
      }
    }

    /// <summary>
    /// Reset of target distance value.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetDist(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetDist(node, 0);
      }
    }

    /// <summary>
    /// Reset the used flag of the links.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetIsUsed(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          SetIsUsed(link, false);
        }
      }
    }

    /// <summary>
    /// Reset the path tree flag of the links.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetInPathTree(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        foreach (Link link in node.Links)
        {
          SetIsInPathTree(link, false);
        }
      }
    }

    /// <summary>
    /// Reset the input link of the target node.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetInLink(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetInLink(node, null);
      }
    }

    /// <summary>
    /// Reset the shortest path status of the nodes.
    /// </summary>
    /// <param name="nodes">Targeted nodes.</param>
    private static void ResetStatus(IEnumerable<Node> nodes)
    {
      foreach (Node node in nodes)
      {
        SetStatus(node, ShortedPathStatus.NotInList);
      }
    }
    #endregion
  }
}
