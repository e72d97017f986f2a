/*
 * Turns path strings into chains of PathNode objects and compares them. ExplodePath splits a path
 * into names, keeping a UNC server prefix as one name. AddPath and ConstructPath walk those names
 * down from a root, reusing children that GetElement finds and creating the rest through a
 * factory. GetNodeFromPath walks the same way but only looks, and IsFolderBelow compares two
 * chains name by name through Child.
 */
using System;

namespace MA.Model
{
    static class PathCompositeManager
    {
        public delegate PathNode PathNodeFactory(PathNode parent, String name, Boolean isDirectory);

        private const String UNCStart = "\\\\";

        /// <summary>
        /// Ignores its arguments and returns a bare node; DoCreateNode fills in Name and attaches
        /// it.
        /// </summary>
        private static PathNodeFactory sDefaultNodeFactory = delegate(PathNode parent, String name, Boolean isDirectory)
        {
            return new PathNode();
        };


        public static PathNode ConstructPath( String path )
        {
            PathNode root = new PathNode();
            AddPath( root, path );
            return root;
        }


        /// <summary>
        /// Repeated separators, or separators at either end, yield no empty names, so an empty path
        /// gives an empty array and callers stay on the root.
        /// </summary>
        public static String[] ExplodePath( String path )
        {
            /*
             * account for the unc sintax:
             * \\remote\path\to\the\file
             */
            if(path.StartsWith(UNCStart)) {
                // The search starts past the two leading backslashes: with a backslash separator,
                // \\srv\share\f gives \\srv, share and f, while \\srv alone stays one name.
                int uncRoot = path.IndexOf(MA.Utility.Paths.DirectorySeparator, UNCStart.Length);
                if (-1 == uncRoot) {
                    return new String[] { path } ;
                }
                String partialRes = path.Substring(0, uncRoot);
                String[] arrayRes = path.Substring(uncRoot).Split(new Char[] { MA.Utility.Paths.DirectorySeparator },
                                                        StringSplitOptions.RemoveEmptyEntries);
                String[] result = new String[arrayRes.Length + 1];
                result[0] = partialRes;
                for (int i = 0; i < arrayRes.Length; ++i)
                    result[i + 1] = arrayRes[i];
                return result;
            }

            return path.Split(new Char[] { MA.Utility.Paths.DirectorySeparator }, StringSplitOptions.RemoveEmptyEntries);
        }


        /// <summary>
        /// Null as soon as one name has no matching child; an empty path returns root itself.
        /// </summary>
        public static PathNode GetNodeFromPath( PathNode root, String path )
        {
            String[] dirs = ExplodePath( path );
            PathNode node = root;


            for (int i = 0; i < dirs.Length; i++)
            {
                String dir = dirs[ i ];

                PathNode child = node.GetElement( dir );

                if (null == child) return null;

                node = child;
            }

            return node;
        }


        static PathNode DoCreateNode( PathNode root, PathNode father, String name, PathNodeFactory nodeFactory, Boolean isDirectory )
        {
            var node = nodeFactory( father, name, isDirectory );

            node.Name = name;
            father.AddChild( node );

            // Nodes made directly under root are left with no Father, whatever AddChild set.
            if (father == root) node.Father = null;

            return node;
        }

        /// <summary>
        /// Returns the node for the last name; only missing nodes go through the factory, so nodes
        /// that already exist keep what they had.
        /// </summary>
        public static PathNode AddPath( PathNode root, String path, PathNodeFactory nodeFactory )
        {
            String[] dirs = ExplodePath( path );
            PathNode node = root;

            for (int i = 0; i < dirs.Length; i++)
            {
                var dir = dirs[ i ];

                var child = node.GetElement( dir );

                // Every name but the last is created as a directory: with a backslash separator,
                // C:\docs\a.txt makes C: and docs directories but not a.txt.
                if (null == child)
                    node = DoCreateNode( root, node, dir, nodeFactory, (i != dirs.Length - 1) );
                else
                    node = child;
            }

            return node;
        }

        public static PathNode AddPath( PathNode root, String path )
        {
            return AddPath( root, path, sDefaultNodeFactory );
        }


        /****************************************************************************/
        // --- advanced functions -------------

        public static int IsFolderBelow(PathNode contained, PathNode container)
        {
            var result = 0;//the result is expreded as the count of the higher subdirectories

            var containedTmp = contained;
            var containerTmp = container;
            // Walks both Child chains in lockstep, comparing names case-insensitively; a longer
            // container chain or any differing name gives -1.
            while (null != containerTmp)
            {
                if (null == containedTmp) return -1;//the containerTmp has a child that is not in containedTmp
                if (!containerTmp.Name.ToLower().Equals(containedTmp.Name.ToLower())) return -1;
                containerTmp = containerTmp.Child;
                containedTmp = containedTmp.Child;
            }

            // Counts what is left of contained: container C:→docs against contained C:→docs→a→b
            // gives 2, and equal chains give 0, which PathsAreEqual tests.
            while(null != containedTmp)
            {
                containedTmp = containedTmp.Child;
                ++result;
            }

            return result;
        }

        public static Boolean PathsAreEqual(PathNode a, PathNode b)
		{
			return 0 == IsFolderBelow(a, b);
		}
    }
}
