/*
 * Plain data holder pairing a line of text with its LINE_TYPE.
 */
using System;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest
{
    public class ConsoleLine
    {
        public string Text { get; set; }

        public LINE_TYPE Type { get; set; }
    }
}
