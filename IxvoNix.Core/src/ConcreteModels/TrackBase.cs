/*
 * Observable base for a track with a header, a name and a one-byte address, linked to an owning
 * ConfigurationObject. Every setter goes through SetProperty from ObservableModel. The parent link
 * is left out of serialization, so after loading it has to be set again by whoever owns the track.
 */
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels
{
    [Serializable]
    public class TrackBase : ObservableModel
    {
        private string header = string.Empty;
        [Parameter("TEST HEADER", "MUCH LONGER TEST HEADER")]
        public string Header
        {
            get { return header; }
            set
            {
                SetProperty(ref header, value);
                
            }
        }

        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        /// <summary>
        /// Excluded from binary serialization here, and from JSON by the attribute on Parent, so a
        /// deserialized track has a null Parent.
        /// </summary>
        [NonSerialized]
        private ConfigurationObject parent;

        private byte address;
        public byte Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        [JsonIgnore]
        public ConfigurationObject Parent
        {
            get { return parent; }
            set
            {
                SetProperty(ref parent, value);
            }
        }

        /// <summary>
        /// Header starts as a copy of the name and can be changed on its own later.
        /// </summary>
        public TrackBase(ConfigurationObject _parent, string _name, byte _address)
        {
            this.Parent = _parent;
            this.Address = _address;
            this.Name = _name;
            this.Header = _name;
        }

        /// <summary>
        /// Json.NET creates tracks through this constructor, so Header and Name start empty and
        /// Address at 0 until the stored values are applied.
        /// </summary>
        [JsonConstructor]
        public TrackBase()
        { }
    }
}
