namespace DemoFlow
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Norritia.AlgoFlow;
    using Norritia.WPF.Flow;

    /// <summary>
    /// Page Cycles
    /// </summary>
    public partial class Cycles
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Cycles()
        {
            this.InitializeComponent();

            // Apply template
            this.addflow.ApplyTemplate();

            // Create the diagram
            this.CreateDiagram(addflow);
        }

        /// <summary>
        /// Create the diagram
        /// </summary>
        /// <param name="addflow">ADDFlow component</param>
        private void CreateDiagram(AddFlow addflow)
        {
            // The nodes are built on this.addflow, which is the same control the constructor
            // passes in as the parameter.
            addflow.AddNode(new Node(20, 20, 60, 60, "A", this.addflow));
            addflow.AddNode(new Node(20, 240, 60, 60, "B", this.addflow));
            addflow.AddNode(new Node(240, 240, 60, 60, "C", this.addflow));

            Node[] n = addflow.Items.OfType<Node>().ToArray();

            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Navy;
            effect.Direction = 45.0;
            foreach (Node c in n)
            {
                c.Visual.Effect = effect;
            }

            // The sample is a chain A→B→C. Under the directed rule, adding C→A would be removed.
            // Under the undirected rule, any new link between two of these nodes closes a cycle.
            addflow.AddLink(new Link(n[0], n[1], null, this.addflow));
            addflow.AddLink(new Link(n[1], n[2], null, this.addflow));
        }

        /// <summary>
        /// This runs after the new link is already in the diagram. Breaking the chosen rule undoes
        /// it by dropping the last task. Index 0 allows cycles, 1 forbids directed cycles and 2
        /// forbids undirected cycles.
        /// </summary>
        private void addflow_LinkCreated(object sender, LinkCreatedEventArgs e)
        {
            if (this.comboBoxCycleRule.SelectedIndex != 0)
            {
                // Only nodes are passed; the checks are run on the node set alone.
                IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
                if (this.comboBoxCycleRule.SelectedIndex == 1)
                {
                    // If it is not DAG (it is cyclic graph for a directed graph), do not add the link
                    if (!Connect.IsDirectedAcyclicGraph(nodes))
                    {
                        this.addflow.TaskManager.RemoveLastTask();
                    }
                }
                else if (this.comboBoxCycleRule.SelectedIndex == 2)
                {
                    // If it is not DAG (it is cyclic graph for a undirected graph), do not add the link
                    if (!Connect.IsAcyclicGraph(nodes))
                    {
                        this.addflow.TaskManager.RemoveLastTask();
                    }
                }
            }
        }
    }
}
