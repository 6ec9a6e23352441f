using System.Collections.Generic;

namespace IxvoNix.Core
{
    /// <summary>
    /// Provides static methods to translate device id between <see cref="WorldWindow"/> and it's real form,
    /// both ways.
    /// </summary>
    public static class WorldWindowToRealDeviceMap
    {
        /// <summary>
        /// Gets corresponding real device id for the given <see cref="WorldWindow"/> device id.
        /// </summary>
        /// <param name="worldWindowId">The <see cref="WorldWindow"/> device id.</param>
        /// <returns>Corresponding real device id for the given <see cref="WorldWindow"/> device id, or <b>-1</b> if it does not exist in the device mapping.
        /// </returns>
        public static int GetDeviceRealId(byte worldWindowId)
        {
            // Keys are the WorldWindow ids, values the real device ids.
            if (map.ContainsKey(worldWindowId))
                return map[worldWindowId];
            return -1;
        }

        /// <summary>
        /// Gets a <see cref="WorldWindow"/> id for the given real device id.
        /// </summary>
        /// <param name="deviceId">The real device id.</param>
        /// <returns>Corresponding <see cref="WorldWindow"/> device map for the given real device id, or <b>0</b> if it does not exist in the device mapping.
        /// </returns>
        public static byte GetWorldWindowId(byte deviceId)
        {
            // Linear search over the values; where several keys shared a value, the first in
            // enumeration order would be returned.
            foreach (KeyValuePair<byte, byte> entry in map)
                if (entry.Value == deviceId)
                    return entry.Key;
            // Zero marks "not found", so it cannot serve as a real mapped id.
            return 0;
        }

        /// <summary>
        /// Public and mutable: entries added at runtime change both lookups.
        /// </summary>
        public static Dictionary<byte, byte> map =
            new Dictionary<byte, byte>() {
                    {27,25 },           // BZUI-1005 [0x1B(27.0)]  - [25(0x19)]
                    {28,26 },           // BZUI-1005T[0x1C(28.0)]  - [26(0x1A)]
                    {30,29 },           // BZUI-1005K[0x1E(30.0)]  - [29(0x1D)]

                    {32,31 },           // BZUI-1011  [0x20(32.0)] - [31(0x1F)]
                    {33,33 },           // BZUI-1018  [0x21(33.0)] - [33(0x21)]
                    {41,40 },           // BZUI-1008T [0x29(41.0)] - [40(0x28)]       <must-be>

                    {51,51 },           // BZUI-1005W [0x33(51)] - [51]
                    {44,43 },           // BZUI-1012K [0x2C(44)] - [43(0x2b)]
                    {53,53 },           // BZUI-1009W [0x35(53)]
                     {54,54 }            // BZUI-1009WD[0x36(54)]
                };
    }
}
