using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Logic point definition.
    /// </summary>
    /// <seealso cref="ObservableModel" />
    [DatabaseObject]
    public class LogicPointDefinition : ObservableModel
    {
        private LOGIC_POINT_TYPE type;

        /// <summary>
        /// A new definition defaults to address 1, not 0; this default survives only when the value
        /// is not set from a prototype.
        /// </summary>
        private byte address = 1;

        private byte number;

        private byte bitpos;

        private string description = string.Empty;

        private string name = string.Empty;

        private byte page = 0;

        private byte byteOrder = 0;

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [DatabaseColumn("Type")]
        public LOGIC_POINT_TYPE Type
        {
            get
            {
                return type;
            }

            set
            {
                SetProperty(ref type, value, nameof(Type));
            }
        }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        [DatabaseColumn("Number")]
        public byte Number
        {
            get
            {
                return number;
            }

            set
            {
                SetProperty(ref number, value, nameof(Number));
            }
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public byte Address
        {
            get
            {
                return address;
            }

            set
            {
                SetProperty(ref address, value, nameof(Address));
            }
        }

        /// <summary>
        /// Gets or sets the bitpos.
        /// </summary>
        /// <value>
        /// The bitpos.
        /// </value>
        public byte Bitpos
        {
            get
            {
                return bitpos;
            }

            set
            {
                // Values above 8 are stored as 8, so Bitpos always stays within 0..8. For example,
                // setting 12 stores 8.
                SetProperty(ref bitpos, (byte)MathUtils.LimitToRange(value, 0, 8), nameof(Bitpos));
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [DatabaseColumn("Description")]
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                SetProperty(ref description, value, nameof(Description));
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DatabaseColumn("Name")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                SetProperty(ref name, value, nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the page in MIU.
        /// </summary>
        [DatabaseColumn("Page")]
        public byte Page
        {
            get
            {
                return page;
            }

            set
            {
                SetProperty(ref page, value, nameof(Page));
            }
        }

        /// <summary>
        /// Gets or sets the byte order in page.
        /// </summary>
        /// <value>
        /// The byte order.
        /// </value>
        [DatabaseColumn("ByteOrder")]
        public byte ByteOrder
        {
            get
            {
                return byteOrder;
            }

            set
            {
                SetProperty(ref byteOrder, value, nameof(ByteOrder));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicPointDefinition"/> class.
        /// </summary>
        [JsonConstructor]
        public LogicPointDefinition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicPointDefinition"/> class.
        /// </summary>
        /// <param name="prototype">A prototype.</param>
        public LogicPointDefinition(LogicPointDefinition prototype)
        {
            Type = prototype.Type;
            Number = prototype.Number;
            Address = prototype.Address;
            // The assignment goes through the Bitpos setter, so a prototype value is clamped again
            // here and cannot leave the 0..8 range.
            Bitpos = prototype.Bitpos;
            Description = prototype.Description;
            Name = prototype.Name;
            Page = prototype.Page;
            ByteOrder = prototype.ByteOrder;
        }

        /// <summary>
        /// A copy made through the prototype constructor.
        /// </summary>
        public LogicPointDefinition Clone()
        {
            return new LogicPointDefinition(this);
        }

        /// <summary>
        /// Compares the specified to compare.
        /// </summary>
        /// <param name="toCompare">To compare.</param>
        /// <returns>True if both objects points to the same address.</returns>
        public bool Compare(LogicPointDefinition toCompare)
        {
            // Only Address and Bitpos are compared; the type, name, page and byte order are
            // ignored. A null argument throws a NullReferenceException.
            return Address == toCompare.Address && Bitpos == toCompare.Bitpos;
        }
    }

    /// <summary>
    /// Logic point definition comparator.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.IEqualityComparer{IxvoNix.Core.ConcreteModels.MLG.LogicPointDefinition}" />
    public class LogicPointDefinitionComparer : IEqualityComparer<LogicPointDefinition>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(LogicPointDefinition x, LogicPointDefinition y)
        {
            // Check whether the compared objects reference the same data.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Equality here uses Name and Description, not Address/Bitpos as Compare does, so the
            // two can disagree on the same pair of objects.
            return x.Name == y.Name && x.Description == y.Description;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
        /// <returns>
        /// A hash code for the specified object.
        /// </returns>
        public int GetHashCode(LogicPointDefinition obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // GetHashCode must hash the same fields that Equals compares. A null Name or
            // Description throws here, even though both default to an empty string.
            return obj.Name.GetHashCode() ^ obj.Description.GetHashCode();
        }
    }
}
