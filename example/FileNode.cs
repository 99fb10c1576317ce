using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;

namespace Example
{
    /// <summary>
    /// A folder or file of the snapshot read once at start. Moving a node changes only the snapshot,
    /// never the disk.
    /// </summary>
    internal class FileNode : IFilterTreeNode
    {
        private List<IFilterTreeNode> children;
        private FileNode parent;
        private string name;
        private long size;
        private bool isFolder;

        public FileNode(FileSystemInfo info)
        {
            children = new List<IFilterTreeNode>();
            name = info.Name;
            DirectoryInfo folder = info as DirectoryInfo;
            isFolder = folder != null;

            if (isFolder)
            {
                foreach (FileSystemInfo childInfo in folder.GetFileSystemInfos())
                {
                    FileNode child = new FileNode(childInfo);
                    child.parent = this;
                    children.Add(child);
                }
            }
            else
            {
                size = ((FileInfo)info).Length;
            }
        }

        public string Name
        {
            get { return name; }
        }

        public long Size
        {
            get { return size; }
        }

        public bool IsFolder
        {
            get { return isFolder; }
        }

        public ICollection<IFilterTreeNode> Children
        {
            get { return children; }
        }

        public IFilterTreeNode Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// A file's name up to the first '.', so Form1.cs and Form1.resx share an entry; a folder's
        /// name with a "/", so it never joins a file.
        /// </summary>
        public string GroupId
        {
            get { return isFolder ? name + "/" : name.Split('.')[0]; }
        }

        public void ConfigureTreeNode(TreeNode treeNode)
        {
            treeNode.Text = name;
        }

        public void MoveTo(FileNode newParent)
        {
            FileNode oldParent = parent;
            oldParent.children.Remove(this);
            parent = newParent;
            if (oldParent.ChildElementRemovedEvent != null)
            {
                oldParent.ChildElementRemovedEvent(oldParent, new FilterTreeNodeChildEventArgs(this));
            }

            newParent.children.Add(this);
            if (newParent.ChildElementAddedEvent != null)
            {
                newParent.ChildElementAddedEvent(newParent, new FilterTreeNodeChildEventArgs(this));
            }
        }

        // the snapshot's names never change
        public event EventHandler ContentChanged
        {
            add { } remove { }
        }

        public event EventHandler<FilterTreeNodeChildEventArgs> ChildElementAddedEvent;

        public event EventHandler<FilterTreeNodeChildEventArgs> ChildElementRemovedEvent;
    }
}
