using System;

namespace IxvoNix.ViewModels.Constants.IndexMaps
{
    /// <summary>
    /// Marks the constructor parameter that takes the MLG configuration object the view model is
    /// keyed by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class MLGKeyAttribute : Attribute
    {
    }
}
