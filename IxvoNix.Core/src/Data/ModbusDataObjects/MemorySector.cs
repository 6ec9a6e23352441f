using IxvoNix.Connect.Protocols.ModbusProtocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    // Inside the namespace, so AddressPair binds to the DataIO one and not to IxvoNix.Core.AddressPair.
    using IxvoNix.Core.DataIO;

    /// <summary>
    /// Przedstawienie spójnego obszaru danych w pamięci urządzenia
    /// </summary>
    public class MemorySector
    {
        /// <summary>
        /// Set once in a constructor. Reads go through AddressingList and the access list; both
        /// lists are shared by reference.
        /// </summary>
        protected readonly ushort _startAddress;
        protected readonly ushort _registersCount;
        protected readonly List<AddressPair> _addressingList;
        protected readonly string _header;
        protected readonly List<ModbusAccess> _registerAccess;

        #region Accessor methods
        public ushort StartAddress
        {
            get { return _startAddress; }
        }

        public ushort RegistersCount
        {
            get { return _registersCount; }
        }

        public List<ModbusAccess> RegisterAccess
        {
            get { return _registerAccess; }
        }

        public List<AddressPair> AddressingList
        {
            get { return _addressingList; }
        }

        public string Header
        {
            get { return _header; }
        }
        #endregion

        public MemorySector(ushort startAddress, ushort endAddress, params ModbusAccess[] accessFunctions)
            : this(string.Empty, startAddress, endAddress, accessFunctions)
        {
        }

        /// <summary>
        /// endAddress is inclusive. For example, 100 and 163 give a count of 64. The result is cast
        /// to ushort, so an end below the start, or the full range 0 to 65535, wraps around.
        /// </summary>
        public MemorySector(string header, ushort startAddress, ushort endAddress, params ModbusAccess[] accessFunctions)
        {
            _startAddress = startAddress;
            _registersCount = (ushort)(endAddress - _startAddress + 1);
            // Must run after _startAddress and _registersCount are set, because
            // DetermineAddressing reads them through the properties.
            _addressingList = DetermineAddressing();
            _header = header;
            _registerAccess = new List<ModbusAccess>();

            // A null params array leaves the sector with no access functions, so CheckAccess is
            // false for every function.
            if (accessFunctions != null)
            {
                _registerAccess = accessFunctions.ToList();
            }
        }
    
        /// <summary>
        /// Metoda do budowania sektorów w urządzeniach z funkcjonalnością 
        /// </summary>
        /// <param name="startAddress"></param>
        /// <param name="registersCount"></param>
        /// <param name="header"></param>
        /// <param name="accessFunctions"></param>
        protected MemorySector(ushort startAddress, ushort registersCount, string header, params ModbusAccess[] accessFunctions)
        {
            _startAddress = startAddress;
            _registersCount = registersCount;
            _header = header;
            _addressingList = new List<AddressPair>() {new AddressPair(startAddress, registersCount)};
            _registerAccess = new List<ModbusAccess>();
            if (accessFunctions != null)
            {
                _registerAccess = accessFunctions.ToList();
            }
        }

        /// <summary>
        /// Udostępnia listę adresów dostępną zadaną funkcją.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public List<AddressPair> GetAdresses(ModbusAccess function)
        {
            // A function that is not allowed gets a new empty list rather than null, so callers
            // can loop over the result without checking.
            if (!CheckAccess(function))
                return new List<AddressPair>();

            // Returns the sector's own list, not a copy. Changes made by the caller change the
            // sector.
            return AddressingList;
        }

        /// <summary>
        /// Sprawdza czy można uzyskać dostęp do this sektora przez zadaną funkcję.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public bool CheckAccess(ModbusAccess function)
        {
            // The comparison with true turns a null list into false.
            return RegisterAccess?.Contains(function) == true;
        }

        /// <summary>
        /// Z zadanej listy adresów przedstawiającej fizyczne aspekty urządzenia zwraca
        /// listę par <start,count> pozwalających bezpośrednio korzystać z protokołu Modbus poprzez niską warstwę komunikacyjną.
        /// </summary>
        /// <returns></returns>
        private List<AddressPair> DetermineAddressing()
        {
            var addresses = new List<AddressPair>();

            int registers = RegistersCount;
            int address = StartAddress;

            while (registers > 0)
            {
                int count;
                // At most 32 registers per request. For example, start 10 and count 70 give
                // (10,32), (42,32) and (74,6). A count of 0 gives an empty list.
                if (registers > 32)
                    count = 32;
                else
                    count = registers;

                addresses.Add(new AddressPair(address, count));
                address += count;
                registers -= count;
            }

            return addresses;
        }
    }
}
