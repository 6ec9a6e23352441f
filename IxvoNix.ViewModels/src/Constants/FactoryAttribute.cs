using System;

namespace IxvoNix.ViewModels.Constants
{
    /// <summary>
    /// Marks a view model that a view-model factory creates; UniqueConstantToken names the family
    /// it is registered under (MLGViewModel.MLG_TO_STRING for the MLG devices).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class FactoryAttribute : Attribute
    {
        public string UniqueConstantToken { get; set; }
    }
}
