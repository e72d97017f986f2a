using System;
using System.Collections.Generic;
using System.IO;
using MA.Utility;

namespace MA.Model
{
    /// <summary>
    /// One element of a path tree. Top-level nodes keep no father link, so a node's full path is
    /// its fathers' names joined by the directory separator.
    /// </summary>
    [Serializable]
    public class PathNode
    {
        public string Name = "";
        public PathNode Father;
        public List<PathNode> Children;
        public bool ForceInclusion;

        /// <summary>
        /// The first child, for the single-branch trees that PathCompositeManager.ConstructPath
        /// builds.
        /// </summary>
        public PathNode Child
        {
            get { return (Children == null || Children.Count == 0) ? null : Children[0]; }
        }

        /// <summary>
        /// A top-level name that is not a root of its own (on Unix, "home" of "/home") gets the
        /// separator in front.
        /// </summary>
        public string FullPath
        {
            get
            {
                if (Father != null)
                    return Father.FullPath + Paths.DirectorySeparator + Name;
                return Path.IsPathRooted(Name) ? Name : Paths.DirectorySeparator + Name;
            }
        }

        /// <summary>
        /// Names compare without regard to case, as Windows paths do.
        /// </summary>
        public PathNode GetElement(string name)
        {
            if (Children == null)
                return null;
            return Children.Find(delegate(PathNode child) { return string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase); });
        }

        public void AddChild(PathNode node)
        {
            if (Children == null)
                Children = new List<PathNode>();
            Children.Add(node);
            node.Father = this;
        }

        public void RemoveChild(PathNode node)
        {
            if (Children != null)
                Children.Remove(node);
        }

        public void CopyFlagsFrom(PathNode other)
        {
            ForceInclusion = other.ForceInclusion;
        }
    }
}
