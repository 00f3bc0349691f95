/*
 * Abstract navigation item that pairs a node of type T with a NodeScriptItem supplied by the
 * subclass. The name, icon, type, script and dynamic flag are read from and written to that script
 * item, and the setters then call a subclass hook to copy the change onto the node. Adding and
 * removing children keeps ChildItems at the same positions as the subclass's own node tree. A
 * static helper gives a node type to script items whose type is still Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace Quest.PowerGUI.ViewModel
{    
    #region Nodes
    public abstract class INavigationItem<T> : Scripting.Item
    {
        protected NodeScriptItem ScriptItem { get; private set; }
        protected T Node { get; private set; }

        public INavigationItem(T node, IViewPart part)
            : base(part)
        {
            if (node == null)
                throw new ArgumentNullException();
            // Node is assigned before GetScriptItem runs, so a subclass can read Node inside that
            // call.
            Node = node;
            ScriptItem = GetScriptItem();
        }

        protected abstract NodeScriptItem GetScriptItem();
        protected abstract void SetNodeName(string name);
        /// <summary>
        /// Any exception from building the icon is swallowed. A bad name keeps the old icon, and
        /// the Icon setter still goes on to call SetIcon.
        /// </summary>
        protected virtual void IntenalSetIcon(string name)
        {
            try
            {
                ScriptItem.Icon = new CustomIcon(name);
            }
            catch
            {

            }
        }
        protected abstract void SetIcon(string name);
        protected abstract void SetIconByType();
        public override string Name
        {
            get { return ScriptItem.Name; }
            set { ScriptItem.Name = value; SetNodeName(value); }
        }
        public override string Icon
        {
            set { IntenalSetIcon(value); SetIcon(value); }            
        }
        public void SetIconByType(string strType)        
        {
            CustomIcon img = null;
            // Only the first type name whose lookup with an empty power pack ID returns an icon is
            // used, because later callbacks see img as non-null and skip the lookup.
            AssemblyTypesHelper.ProcessAllSubTypes(strType, strT =>
            {
                if (img == null)
                {
                    img = SettingsManager.Current.GetIconByTypeAndPP(strT, Guid.Empty);
                }
            });
            
            // If no type has an icon, both the script item and the node keep their current icons.
            if (img != null)
            {
                ScriptItem.Icon = img;
                SetIconByType();
            }
        }

        public override NodeTypeEnum Type { get { return ScriptItem.NodeType; } }
        public override string[] ObjectType
        {
            get { return ScriptItem.ReturnType.TypeNames.ToArray(); }
            // The existing type-name list is cleared and refilled in place rather than replaced.
            set { ScriptItem.ReturnType.TypeNames.Clear(); ScriptItem.ReturnType.TypeNames.AddRange(value); }
        }

        public override MonadScriptBlock Script
        {
            // The cast throws when Value holds something other than a MonadScriptBlock, for
            // example the MonadCommand of a Link item.
            get { return (MonadScriptBlock)ScriptItem.Value; }
            set { ScriptItem.Value = value; }
        }

        public override bool IsDynamic
        {
            get { return ScriptItem.IsDynamic; }
        }

        #region Child nodes adding
        /// <summary>
        /// Add node to childs
        /// </summary>
        public INavigationItem<T> AddChild()
        {
            // -1 means append after the last child.
            return AddChild(-1);
        }

        /// <summary>
        /// Adds node to childs in a certain place
        /// </summary>
        /// <param name="index">Place to add</param>
        public INavigationItem<T> AddChild(int index)
        {
            INavigationItem<T> res;
            int insPos = 0;
            // Example: with 3 children, -1 gives position 3, so the child is appended. With no
            // children, -1 gives 0. A non-negative index is used as given without a bounds check,
            // and any value below -1 gives 0.
            if (index == -1 && ChildItems.Count > 0)
            {
                insPos = ChildItems.Count;
            }
            else if (index > -1)
            {
                insPos = index;
            }
            // The new child starts as a dynamic node with no script value and takes the parent's
            // icon and power pack IDs.
            var nsi = new NodeScriptItem(null, NodeTypeEnum.Node);
            nsi.IsDynamic = true;
            nsi.Icon = ScriptItem.Icon;
            nsi.PowerPackIDs = ScriptItem.PowerPackIDs;
            // The subclass inserts the node first, then ChildItems gets the result at the same
            // position, so both stay in the same order.
            res = InsertNewNode(insPos, nsi);
            ChildItems.Insert(insPos, res);
            return res;
        }

        /// <summary>
        /// Remove node from childs in a certain place
        /// </summary>
        /// <param name="index">Place to remove</param>
        public void RemoveChild(int index)
        {
            int rPos = -1;
            // -1 removes the last child. An index out of range, or -1 with no children, leaves
            // rPos at -1, and nothing happens. Example: with 2 children, RemoveChild(-1) removes
            // index 1 and RemoveChild(5) does nothing.
            if (index == -1 && ChildItems.Count > 0)
            {
                rPos = ChildItems.Count - 1;
            }
            else if (index > -1 && index < ChildItems.Count)
            {
                rPos = index;
            }
                
            if (rPos != -1)
            {
                // The underlying node and the ChildItems entry are removed at the same index so
                // the two lists stay aligned.
                RemoveNode(rPos);
                ChildItems.RemoveAt(rPos);
            }
        }


        /// <summary>
        /// Adds node to childs in a certain place
        /// </summary>
        /// <param name="index">Place to add</param>
        /// <param name="si">ScriptItem to add</param>
        protected abstract INavigationItem<T> InsertNewNode(int index,  NodeScriptItem si);
        protected abstract void RemoveNode(int index);
        #endregion

        /// <summary>
        /// Only items whose type is still Unknown are changed. A null value becomes a Folder, a
        /// MonadCommand becomes a Link, and a MonadScriptBlock becomes a Node; both Link and Node
        /// add the item to its own Links. Any other value type throws.
        /// </summary>
        public static void SetTypeLinks(NodeScriptItem nsi)
        {
            if (nsi.NodeType == NodeTypeEnum.Unknown)
            {
                if (nsi.Value == null)
                {
                    nsi.NodeType = NodeTypeEnum.Folder;
                }
                else
                {
                    if (nsi.Value is MonadCommand)
                    {
                        nsi.NodeType = NodeTypeEnum.Link;
                        nsi.Links.Add(nsi);
                    }
                    else if (nsi.Value is MonadScriptBlock)
                    {
                        nsi.NodeType = NodeTypeEnum.Node;
                        nsi.Links.Add(nsi);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
    }
    #endregion    
}
