using System;
using Common.Library.Attributes;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MAN
{
    /// <summary>
    /// A model of <see cref="CZAZNT_MAN_Model"/> track.
    /// </summary>
    public class Track : TrackBase
    {
        private ushort phaseShift;
        private ushort gain;
        private ushort zeroShift;
        /// <summary>
        /// Defaults to this class's own type, while ParentType is computed from the parent on every
        /// read.
        /// </summary>
        private Type type = typeof(Track);
        private Type parentType;
        /// <remarks>
        /// Value is copied on configuration translation ("phase shift").
        /// </remarks>
        [Copy]
        public ushort PhaseShift { get => phaseShift; set => SetProperty(ref phaseShift, value); }

        /// <remarks>
        /// Value is copied on configuration translation ("gain").
        /// </remarks>
        [Copy]
        public ushort Gain { get => gain; set => SetProperty(ref gain, value); }

        /// <remarks>
        /// Value is copied on configuration translation ("zero shift").
        /// </remarks>
        [Copy]
        public ushort ZeroShift { get => zeroShift; set => SetProperty(ref zeroShift, value); }

        /// <summary>
        /// Copy marks Type for copying on configuration translation, like the other marked
        /// properties.
        /// </summary>
        [Copy]
        public Type Type { get => type; set => SetProperty(ref type, value); }

        /// <summary>
        /// The getter always reports the live parent's runtime type, or null without a parent. A
        /// value stored through the setter is never returned by the getter.
        /// </summary>
        [Copy]
        public Type ParentType { get => Parent?.GetType(); set => SetProperty(ref parentType, value); }

        /// <inheritdoc/>
        public Track(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address) { }
    }
}
