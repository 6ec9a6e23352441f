/*
 * Wraps a ConfigurationObject in a tree node and keeps two parallel hierarchies in step. Adding,
 * inserting or removing a child updates both the view-model Children and Parent links and the
 * configuration object's own links, then calls an overridable hook. The virtual On... hooks do
 * nothing here, except OnDeleted. After inserts and removals, OrderNum on each child's
 * configuration object is renumbered to match the view-model order. SortChildren rebuilds the
 * view-model list from those numbers.
 */
using System.Linq;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Base
{
    /// <summary>
    /// Represents hybrid! ViewModel type for <see cref="ConfigurationObject"/> .
    /// It is not fully viewmodel neither device - it represents things like connection or hierarchy.
    /// </summary>
    public class ModuleBaseViewModel : ViewModelBase
    {
        private ConfigurationObject confObj;
        private SafeObservableCollection<ModuleBaseViewModel> children;
        private ModuleBaseViewModel parent;
        private bool isSelected;
        
        public ConfigurationObject ConfObj
        {
            get => confObj;
            set => SetProperty(ref confObj, value);
        }

        public SafeObservableCollection<ModuleBaseViewModel> Children
        {
            get => children;
            set => SetProperty(ref children, value);
        }

        public ModuleBaseViewModel Parent
        {
            get => parent;
            set => SetProperty(ref parent, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ParameterizedRelayCommand<int> ChangeModuleAddressCommand { get; }
        /// <summary>
        /// Leaves Children and ChangeModuleAddressCommand null, so Children must be assigned before
        /// any child method is used.
        /// </summary>
        public ModuleBaseViewModel()
        {
        }

        public ModuleBaseViewModel(ConfigurationObject representedObj)
        {
            ConfObj = representedObj;
            Children = new SafeObservableCollection<ModuleBaseViewModel>();

            ChangeModuleAddressCommand = new ParameterizedRelayCommand<int>(ChangeModuleAddress);
        }

        /// <summary>
        /// Numbers children from 1 in their current view-model order, so three children get
        /// OrderNum 1, 2 and 3.
        /// </summary>
        private void RewriteChildrenOrder()
        {
            var _orderNum = 1;
            Children.ToList().ForEach(c => c.ConfObj.OrderNum = _orderNum++);
        }

        public virtual void OnSelected() { }
        public virtual void OnDeselected() { }
        public virtual void OnCreated() { }
        /// <summary>
        /// Detaches only the configuration object from its configuration parent; view-model links
        /// stay as they are.
        /// </summary>
        public virtual void OnDeleted() 
        {
            if(ConfObj.Parent != null)
            {
                ConfObj.Parent.RemoveChild(ConfObj);
            }
        }
        public virtual void OnChildAdded(ModuleBaseViewModel child) { }
        public virtual void OnChildRemoved(ModuleBaseViewModel child) { }

        /// <summary>
        /// The same index is used for both lists, so it must be valid in each. A child that is
        /// already present is ignored, and OrderNum is renumbered to match the new positions.
        /// </summary>
        public void InsertChild(ModuleBaseViewModel child, int index)
        {
            if (Children.Contains(child))
            {
                return;
            }

            child.Parent = this;
            child.ConfObj.Parent = ConfObj;
            Children.Insert(index, child);
            ConfObj.Children.Insert(index, child.ConfObj);
            RewriteChildrenOrder();
            OnChildAdded(child);
        }
        /// <summary>
        /// Appends to the end of both lists; unlike InsertChild, it leaves OrderNum values
        /// untouched.
        /// </summary>
        public void AddChild(ModuleBaseViewModel child)
        {
            if (Children.Contains(child))
            {
                return;
            }

            child.Parent = this;
            child.ConfObj.Parent = ConfObj;
            Children.Add(child);
            ConfObj.AddChild(child.ConfObj);
            OnChildAdded(child);
        }

        /// <summary>
        /// Renumbers the remaining children afterwards, so OrderNum stays gapless from 1.
        /// </summary>
        public void RemoveChild(ModuleBaseViewModel child)
        {
            if (!Children.Contains(child))
            {
                return;
            }

            child.Parent = null;
            child.ConfObj.Parent = null;
            Children.Remove(child);
            ConfObj.RemoveChild(child.ConfObj);
            RewriteChildrenOrder();
            OnChildRemoved(child);
        }

        public void SortChildren()
        {
            var ordered = Children.OrderBy(x => x.ConfObj.OrderNum).ToArray();

            Children.Clear();
            foreach (var item in ordered)
            {
                Children.Add(item);
            }
        }

        /// <summary>
        /// Takes both snapshots before changing anything, so newOnes holds only children whose
        /// configuration object was in ConfObj.Children at the start. Every child is removed and
        /// only those are appended again in their old relative order, which drops any child whose
        /// configuration object had left the model.
        /// </summary>
        public void ResetChildren()
        {
            var originals = Children.ToArray();
            var newOnes = Children.Where(c => ConfObj.Children.Contains(c.ConfObj)).ToArray();

            foreach (var originalChild in originals)
            {
                RemoveChild(originalChild);
            }

            foreach (var newChild in newOnes)
            {
                AddChild(newChild);
            }

        }

        /// <summary>
        /// Searches this node and its direct children only and returns null when nothing matches.
        /// </summary>
        public ModuleBaseViewModel Find(ConfigurationObject obj)
        {
            if (ConfObj == obj)
            {
                return this;
            }

            return Children.FirstOrDefault(x => x.ConfObj == obj);
        }

        /// <summary>
        /// Matches the exact runtime type, so children of a subclass of T are not returned.
        /// </summary>
        public System.Collections.Generic.List<ModuleBaseViewModel> FindChildrenOfType<T>() where T : ModuleBaseViewModel
        {
            var res = new System.Collections.Generic.List<ModuleBaseViewModel>();

            foreach (var child in Children)
            {
                if(child.GetType() == typeof(T))
                {
                    res.Add(child);
                }
            }

            return res;
        }

        /// <summary>
        /// Recurses up the Parent links; the Parent == this check stops a node that is its own
        /// parent from recursing forever.
        /// </summary>
        public ModuleBaseViewModel GetHierarchyTop()
        {
            if (Parent == null || Parent == this)
            {
                return this;
            }
            else
            {
                return Parent.GetHierarchyTop();
            }
        }

        /// <summary>
        /// Uses Header when it has text, otherwise Description; Name "A" with Header "B" gives "A -
        /// B".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(ConfObj.Header))
            {
                return ConfObj.Name + " - " + ConfObj.Header;
            }
            else
            {
                return ConfObj.Name + " - " + ConfObj.Description;
            }
        }

        /// <summary>
        /// Accepts only 1 through 254, so 0, 255 and anything outside that range change nothing. A
        /// valid address also goes to the connection's FieldID when a connection exists.
        /// </summary>
        private void ChangeModuleAddress(int address)
        {
            if(address > 0 && address < 255)
            {
                ConfObj.Address = (byte)address;

                if (ConfObj.Connection != null)
                {
                    ConfObj.Connection.FieldID = (byte)address;
                }
            }
        }
    }
}
