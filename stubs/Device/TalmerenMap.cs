// Stand-in for the device (stubs/Device): how TALMEREN questions and orders map onto DeviceMemory, read from the data file's "talmeren" section; not a real device.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// The "talmeren" section of the data file. A TALMEREN frame payload is deviceType, address,
    /// field, command, commandNumber, special, then data (orders carry 20 data bytes). Every
    /// answer is read from holding registers of the same DeviceMemory the Modbus server uses, so a
    /// page written by an order can be read back over Modbus and the other way round.
    ///
    ///   "talmeren": {
    ///     "address": 1,                 interface address answered; absent or null: any. A frame
    ///                                   for another address gets no reply (nobody is there).
    ///     "units": { "0": 31, "3": 4 }, field number to device type byte; absent: any pair. A frame
    ///                                   naming a pair not listed gets an E0 reply; device type
    ///                                   0xFF (the scan's who-is) is taken for any unit's type.
    ///     "worldWindow": 32,            the device type byte of the device's world window
    ///                                   (WorldWindowToRealDeviceMap); a frame of that type to
    ///                                   field 0 is served as one to the device itself.
    ///     "areas": [ {
    ///       "name": "configuration",    free text for the log
    ///       "question": "0x04",         optional: a question answered with the page
    ///       "order": "0x84",            optional: an order that changes the page (action below)
    ///       "units": [0],               fields served; absent: every field
    ///       "command": 0,               optional: only this command number matches
    ///       "start": "0x1000",          holding register of page 0
    ///       "pages": 255,               number of pages
    ///       "firstPage": 0,             command number of page 0 (page = command - firstPage)
    ///       "page": 0,                  optional: always this page, the command number is ignored
    ///       "pageBytes": 22,            bytes per page (default 22); a page takes (pageBytes+1)/2
    ///                                   registers, high byte first
    ///       "copy": [0, 0, 20],         order action (default): copy 20 order data bytes from
    ///                                   byte 0 to page byte 0 (clipped to the page)
    ///       "fill": [1, 20, 0],         order action: set 20 page bytes from byte 1 to 0
    ///       "count": 0,                 order action: add 1 to the big-endian UInt16 at page byte 0
    ///       "confirm": [1, 15, "0xE1"]  optional: set 15 bytes of the order's confirmation from
    ///                                   data byte 1 to 0xE1
    ///     } ],
    ///     "sectorSelect": { "order": "0x92", "command": 0, "units": [3] },
    ///                                   an order choosing the recorder sector: big-endian UInt32
    ///                                   at order data bytes 1..4
    ///     "sectorRead": { "question": "0x0E", "units": [3] }
    ///                                   a question answered with data byte 0 = command number
    ///                                   (chunk 0..3) and 128 bytes of the chosen sector
    ///   }
    ///
    /// A question is answered by the first area that matches (code, field, command, page in
    /// range) with the page's bytes; an order is applied by every area that matches and is
    /// confirmed with 22 data bytes 0xD5 (TALMERENUtils.IsConfirmationFrame), changed where an area
    /// says "confirm". Anything unmatched
    /// gets 22 data bytes 0xE0, "declared value was not found" (TALMERENErrorHandler).
    /// </summary>
    internal sealed class TalmerenMap
    {
        public int? Address { get; private set; }

        /// <summary>Field to device type; null when any pair is accepted.</summary>
        public Dictionary<int, int> Units { get; private set; }

        /// <summary>The device type byte of the device's world window; null when it has none.</summary>
        public int? WorldWindow { get; private set; }

        public List<Area> Areas { get; } = new List<Area>();

        public Area SectorSelect { get; private set; }

        public Area SectorRead { get; private set; }

        public static TalmerenMap Parse(JsonElement section)
        {
            var map = new TalmerenMap();
            foreach (JsonProperty item in section.EnumerateObject())
            {
                switch (item.Name)
                {
                    case "address":
                        if (item.Value.ValueKind != JsonValueKind.Null)
                        {
                            map.Address = DeviceMemory.ParseNumber(item.Value, 0, 0xFF, "talmeren/address");
                        }
                        break;
                    case "units":
                        map.Units = new Dictionary<int, int>();
                        foreach (JsonProperty unit in item.Value.EnumerateObject())
                        {
                            map.Units[DeviceMemory.ParseKey(unit.Name, 0xFF, "talmeren/units")] =
                                DeviceMemory.ParseNumber(unit.Value, 0, 0xFF, "talmeren/units/" + unit.Name);
                        }
                        break;
                    case "worldWindow":
                        map.WorldWindow = DeviceMemory.ParseNumber(item.Value, 0, 0xFF, "talmeren/worldWindow");
                        break;
                    case "areas":
                        foreach (JsonElement area in item.Value.EnumerateArray())
                        {
                            map.Areas.Add(Area.Parse(area, "talmeren/areas"));
                        }
                        break;
                    case "sectorSelect":
                        map.SectorSelect = Area.Parse(item.Value, "talmeren/sectorSelect");
                        break;
                    case "sectorRead":
                        map.SectorRead = Area.Parse(item.Value, "talmeren/sectorRead");
                        break;
                    default:
                        throw new FormatException("talmeren: unknown entry \"" + item.Name + "\"");
                }
            }
            return map;
        }

        internal sealed class Area
        {
            public string Name = "";
            public int? Question;
            public int? Order;
            public HashSet<int> Units;
            public int? Command;
            public int Start;
            public int Pages = 1;
            public int FirstPage;
            public int? Page;
            public int PageBytes = 22;
            public int[] Copy = { 0, 0, 20 };
            public int[] Fill;
            public int? Count;
            public int[] Confirm;

            public int PageRegisters => (PageBytes + 1) / 2;

            /// <summary>True when the field and command match (the code is compared by the caller).</summary>
            public bool Serves(int field, int command)
            {
                return (Units == null || Units.Contains(field)) && (Command == null || Command.Value == command);
            }

            /// <summary>True when the field and command match and the page is in range; page is then the page index.</summary>
            public bool Matches(int field, int command, out int page)
            {
                page = Page ?? command - FirstPage;
                return Serves(field, command) && page >= 0 && page < Pages;
            }

            public static Area Parse(JsonElement element, string where)
            {
                var area = new Area();
                foreach (JsonProperty p in element.EnumerateObject())
                {
                    string at = where + "/" + p.Name;
                    switch (p.Name)
                    {
                        case "name":
                            area.Name = p.Value.GetString();
                            break;
                        case "question":
                            area.Question = DeviceMemory.ParseNumber(p.Value, 0, 0xFF, at);
                            break;
                        case "order":
                            area.Order = DeviceMemory.ParseNumber(p.Value, 0, 0xFF, at);
                            break;
                        case "units":
                            area.Units = new HashSet<int>();
                            foreach (JsonElement unit in p.Value.EnumerateArray())
                            {
                                area.Units.Add(DeviceMemory.ParseNumber(unit, 0, 0xFF, at));
                            }
                            break;
                        case "command":
                            area.Command = DeviceMemory.ParseNumber(p.Value, 0, 0xFF, at);
                            break;
                        case "start":
                            area.Start = DeviceMemory.ParseNumber(p.Value, 0, 0xFFFF, at);
                            break;
                        case "pages":
                            area.Pages = DeviceMemory.ParseNumber(p.Value, 1, 0x10000, at);
                            break;
                        case "firstPage":
                            area.FirstPage = DeviceMemory.ParseNumber(p.Value, 0, 0xFF, at);
                            break;
                        case "page":
                            area.Page = DeviceMemory.ParseNumber(p.Value, 0, 0xFFFF, at);
                            break;
                        case "pageBytes":
                            area.PageBytes = DeviceMemory.ParseNumber(p.Value, 1, 248, at);
                            break;
                        case "copy":
                            area.Copy = Numbers(p.Value, 3, at);
                            break;
                        case "fill":
                            area.Fill = Numbers(p.Value, 3, at);
                            break;
                        case "count":
                            area.Count = DeviceMemory.ParseNumber(p.Value, 0, 0xFF, at);
                            break;
                        case "confirm":
                            area.Confirm = Numbers(p.Value, 3, at);
                            break;
                        default:
                            throw new FormatException(where + ": unknown entry \"" + p.Name + "\"");
                    }
                }
                if (area.Page != null && area.Page.Value >= area.Pages)
                {
                    throw new FormatException(where + " " + area.Name + ": \"page\" is not below \"pages\"");
                }
                return area;
            }

            private static int[] Numbers(JsonElement element, int length, string where)
            {
                var values = new List<int>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    values.Add(DeviceMemory.ParseNumber(item, 0, 0xFFFF, where));
                }
                if (values.Count != length)
                {
                    throw new FormatException(where + ": expected " + length + " numbers");
                }
                return values.ToArray();
            }
        }
    }
}
