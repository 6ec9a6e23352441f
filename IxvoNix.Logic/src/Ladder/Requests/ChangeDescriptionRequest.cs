/*
 * Plain data holder with no validation: the target element, which kind of description to change,
 * and the new text.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Graph;
using System;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class ChangeDescriptionRequest
    {
        public DescriptionType Type { get; set; }

        public LadderElement Target { get; set; }

        public string Value { get; set; }
    }
}
