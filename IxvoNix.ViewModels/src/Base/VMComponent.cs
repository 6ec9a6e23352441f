/*
 * A part attached to a view model. GetComponent forwards to the owning VM, so VM must be set
 * before it is called.
 */
namespace IxvoNix.ViewModels.Base
{
    public abstract class VMComponent
    {
        private ViewModelBase vm;

        public ViewModelBase VM { get => vm; set => vm = value; }

        public T GetComponent<T>() where T : VMComponent, new()
        {
            return vm.GetComponent<T>();
        }


        public virtual void OnAdded() { }

        public virtual void OnRemoved() { }
    }
}
