/*
 * Lets a caller attach an action to be run on close.
 */
using System;

namespace IxvoNix.ViewModels
{
    public interface IHandlesOnClose
    {
        Action OnClose { get; set; }
    }
}
