/*
 * Holds mapping visuals in a quadtree of visual nodes, so that only the parts of the map meeting
 * the view stay in the WPF visual tree. AddMappingVisualChild fills a node up to its capacity,
 * then splits it into four equal quadrants and pushes each visual into the quadrant that fully
 * contains it; visuals straddling a split stay on the node. Child nodes join a node's Children
 * only through SetViewBounds, which attaches nodes whose quadrant meets any view rectangle and
 * detaches the rest. UpdateVisuals sets the offset, culls, then walks the attached tree.
 */
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
    internal class QuadTreeNodeVisual : Visual
    {
        private readonly QuadTreeNodeVisual _parent;
        /// <summary>
        /// The number of visuals a leaf accepts before splitting. After a split a node can exceed
        /// it with visuals that fit no quadrant.
        /// </summary>
        private readonly int _capacity;
        /// <summary>
        /// Null until the first split; afterwards it and ChildNodes are indexed together, 0 to 3.
        /// </summary>
        private Rect[] _childQuadTreeBounds;

        public QuadTreeNodeVisual(Rect bounds, int capacity)
        {
            Bounds = bounds;
            _capacity = capacity;
            Children = new VisualCollection(this);
        }

        private QuadTreeNodeVisual(Rect bounds, int capacity, QuadTreeNodeVisual parent) : this(bounds, capacity)
        {
            _parent = parent;
        }

        public void AddMappingVisualChild(MappingVisual visual)
        {
            if (ChildNodes == null)
            {
                // With capacity 4, the first four visuals are stored here and the fifth triggers
                // the split.
                if (Children.Count < _capacity)
                {
                    Children.Add(visual);
                    return;
                }
                // Parent node is full: distribute the visuals over (new) child nodes
                InitChildNodesMembers();
                // Before the first split Children holds only mapping visuals, so copying into a
                // MappingVisual array holds. The copy also avoids changing the collection while
                // iterating it.
                var visuals = new MappingVisual[Children.Count];
                Children.CopyTo(visuals, 0);
                foreach (var v in visuals)
                    TryMoveVisualToChildNode(v);
            }
            // The new visual goes to the first quadrant whose rectangle fully contains its bounds,
            // creating that node on demand. The child node recurses and may split in turn.
            for (var i = 0; i < 4; i++)
                if (_childQuadTreeBounds[i].Contains(visual.Bounds))
                {
                    if (ChildNodes[i] == null)
                        ChildNodes[i] = new QuadTreeNodeVisual(_childQuadTreeBounds[i], _capacity, this);
                    ChildNodes[i].AddMappingVisualChild(visual);
                    return;
                }
            // A visual that crosses a quadrant boundary is kept on this node.
            Children.Add(visual);
        }

        /// <summary>
        /// Together with VisualChildrenCount, this exposes Children to WPF as this visual's
        /// children.
        /// </summary>
        protected sealed override Visual GetVisualChild(int index)
        {
            return Children[index];
        }

        public Rect Bounds { get; }

        public QuadTreeNodeVisual[] ChildNodes { get; private set; }

        public VisualCollection Children { get; }

        public Vector Offset
        {
            get => VisualOffset;
            set => VisualOffset = value;
        }

        public void SetViewBounds(Rect[] bounds)
        {
            if (ChildNodes != null)
            {
                for (var i = 0; i < 4; i++)
                {
                    // Quadrants that never received a visual are null and skipped.
                    var node = ChildNodes[i];
                    if (node != null)
                    {
                        var any = false;
                        foreach (var b in bounds)
                        {
                            if (_childQuadTreeBounds[i].IntersectsWith(b))
                            {
                                any = true;
                                break;
                            }
                        }
                        // A node meeting any view rectangle is attached and culled recursively. A
                        // node meeting none is detached with its whole subtree, without visiting
                        // it.
                        if (any)
                        {
                            if (!Children.Contains(node))
                                Children.Add(node);
                            node.SetViewBounds(bounds);
                        }
                        else if (Children.Contains(node)) 
                            Children.Remove(node);
                    }
                }
            }
        }

        internal void UpdateNonScalingVectorVisual(double mapSize, double mapCenter, double scaledProjectedPositionX)
        {
            // Recurses through attached nodes and updates each attached mapping visual; detached
            // subtrees are not reached.
            foreach (Visual visual in Children)
            {
                if (visual is QuadTreeNodeVisual)
                {
                    if (visual is QuadTreeNodeVisual quadTreeNodeVisual)
                        quadTreeNodeVisual.UpdateNonScalingVectorVisual(mapSize, mapCenter, scaledProjectedPositionX);
                }
                if (visual is MappingVisual)
                {
                    if (visual is MappingVisual mapVisual)
                        mapVisual.UpdateVisual(mapSize, mapCenter, scaledProjectedPositionX);
                }
            }
        }

        protected sealed override int VisualChildrenCount => Children.Count;

        private void InitChildNodesMembers()
        {
            // Splits into four equal quadrants: index 0 at the node's origin, 1 shifted by half
            // the width, 2 shifted by half the height, and 3 by both. A 100 by 100 node at (0, 0)
            // gives quadrant 3 at (50, 50, 50, 50).
            var width = 0.5 * Bounds.Width;
            var height = 0.5 * Bounds.Height;
            _childQuadTreeBounds = new Rect[]
            {
                new Rect(Bounds.X, Bounds.Y, width, height),
                new Rect(Bounds.X + width, Bounds.Y, width, height),
                new Rect(Bounds.X, Bounds.Y + height, width, height),
                new Rect(Bounds.X + width, Bounds.Y + height, width, height)
            };
            ChildNodes = new QuadTreeNodeVisual[4];
        }

        private void TryMoveVisualToChildNode(MappingVisual visual)
        {
            for (var i = 0; i < 4; i++)
                if (_childQuadTreeBounds[i].Contains(visual.Bounds))
                {
                    if (ChildNodes[i] == null)
                        ChildNodes[i] = new QuadTreeNodeVisual(_childQuadTreeBounds[i], _capacity, this);
                    // The visual leaves this node before joining the child; a visual that fits no
                    // quadrant is left here.
                    Children.Remove(visual);
                    ChildNodes[i].AddMappingVisualChild(visual);
                    return;
                }
        }

        private void UpdateVisuals(Vector vector, double mapSize, double mapCenter, double scaledProjectedCenterX)
        {
            foreach (Visual visual in Children)
            {
                if (visual is QuadTreeNodeVisual)
                {
                    if (visual is QuadTreeNodeVisual quadTreeNodeVisual)
                        quadTreeNodeVisual.UpdateVisuals(vector, mapSize, mapCenter, scaledProjectedCenterX);
                }
                else if (visual is MappingVisual)
                {
                    if (visual is MappingVisual mapVisual)
                        mapVisual.UpdateVisual(mapSize, mapCenter, scaledProjectedCenterX);
                }
            }
        }

        public void UpdateVisuals(Vector vector, Rect[] rect, double mapSize, double mapCenter, double scaledProjectedCenterX)
        {
            // Only this node's offset is set; the recursive overload leaves child offsets alone.
            // Culling runs before updating, so newly attached nodes get updated and detached ones
            // are skipped.
            Offset = vector;
            SetViewBounds(rect);
            UpdateVisuals(vector, mapSize, mapCenter, scaledProjectedCenterX);
        }
    }
}
