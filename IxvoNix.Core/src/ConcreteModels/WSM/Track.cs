/*
 * WSM track built on TrackBase that adds a delay and a configurability flag. Delay, Type and
 * ParentType are marked Copy for ICopyable, while IsConfigurable is not.
 */
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.WSM
{
    public class Track : TrackBase, ICopyable
    {
        /// <summary>
        /// Starts true for every new track, including ones built by Json.NET through the private
        /// constructor.
        /// </summary>
        private bool isConfigurable = true;
        public bool IsConfigurable
        {
            get { return isConfigurable; }
            set { SetProperty(ref isConfigurable, value); }
        }

        private ushort delay;
        [Copy]
        public ushort Delay
        {
            get { return delay; }
            set { SetProperty(ref delay, value); }
        }

        public Track(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address)
        { }

        [JsonConstructor]
        private Track() : base()
        { }

        /// <summary>
        /// Fixed values that do not depend on the instance: Type is always Track and ParentType is
        /// always WSM_Model.
        /// </summary>
        [Copy]
        public Type Type
        {
            get { return typeof(Track); }
        }

        [Copy]
        public Type ParentType
        {
            get { return typeof(WSM_Model); }
        }
    }
}
