/*
 * Unpacks the frame list read from a CZAZNT_MLG device into its CZAZNTViewModel, its child track
 * managers and its configuration modules. HandleData checks the client and its configuration type,
 * then runs fourteen handlers in turn. Each handler reads fixed frames and byte offsets and writes
 * its own group of properties, so their order matters only where two of them write the same
 * target. Most handlers read fixed frame indices between 1 and 17 (0x11). The frame count is not
 * checked here, so a shorter list makes the indexer throw. Multi-byte values come from Translator,
 * using the byte order of each register group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Schematics.Concrete.Nodes;
using IxvoNix.ViewModels.Schematics.Enums;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    public class CZAZNTBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// The two module numbers are register numbers in frame 1 that hold input and output track
        /// states. The byte offset is register × 2, which gives 14 and 48.
        /// </summary>
        private const int INPUTS_MODULE_NUMBER = 7;
        private const int OUTPUTS_MODULE_NUMBER = 24;
        private const int BYTES_IN_REGISTER = 2;
        /// <summary>
        /// DSP_ADDRESS is used as a frame index, not a byte offset: the low-frequency floats come
        /// from frame 3.
        /// </summary>
        private const int DSP_ADDRESS = 3;
        private const int STM_ADDRESS = 4;
        /// <summary>
        /// INP_ADDRESS and OUT_ADDRESS key the device's own input and output tracks in the
        /// coerced-status map. They select registers 7 and 24 of frame 0x10, the same numbers as
        /// the module constants above.
        /// </summary>
        private const int INP_ADDRESS = 7;
        private const int OUT_ADDRESS = 24;
        /// <summary>
        /// Each module status is one 16-bit register, so a module's Address times 2 is its byte
        /// offset in frame 0xC.
        /// </summary>
        private const int BYTES_PER_MODULE_STATUS = 2;

        /// <summary>
        /// Handling recieved data for CZAZNT_MLG device
        /// </summary>
        /// <param name="data">List of frames from buffers on the device</param>
        /// <param name="client">Device base view model</param>
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            // A client of another type, or one whose ConfObj is not CZAZNT_MLG, is ignored
            // silently. HandleModulesStatuses relies on this check when it casts ConfObj with as
            // and uses the result.
            var viewModel = client as CZAZNTViewModel;

            if (viewModel == null) return;
            if (!(viewModel.ConfObj is CZAZNT_MLG)) return;

            HandleInputTracksStatesData(data, viewModel);
            HandleLowFrequencyMeasurements(data, viewModel);
            HandleOutputTracksStatesData(data, viewModel);
            HandleMeasurementsData(data, viewModel);
            HandleStructuresStatusesData(data, viewModel);
            HandleAutomaticsStatuses(data, viewModel);
            HandleSafetyModulesStatuses(data, viewModel);
            HandleAlarmsStatuses(data, viewModel);
            HandleModulesStatuses(data, viewModel);
            HandleCouplerStatesAndControlSignals(data, viewModel);
            HandleLedStates(data, viewModel);
            HandleDeviceStatus(data, viewModel);
            HandleCoercedIOStatuses(data, viewModel);
            HandleCountersValues(data, viewModel);
        }

        /// <summary>
        /// Reads frame 17 in three blocks: safety-module trigger counters from byte 0 (two bytes
        /// per module, Index 1 at bytes 0–1), 32 floats from byte 128, and 16 unsigned 16-bit
        /// counters from byte 256. The trigger counters repeat values that
        /// HandleSafetyModulesStatuses already wrote from the same offsets.
        /// </summary>
        private void HandleCountersValues(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            foreach (var s in viewModel.BuffersDisplayViewModel.SafetyModulesStatuses)
                s.TriggerCounter = Translator.ToUInt16(data[17], BYTES_IN_REGISTER * (s.Target.Index - 1), Endianness.LittleEndian);

            // Float i starts at 128 + 4i, so the last one (i = 31) spans bytes 252–255, just
            // before the fixed-point block at 256. FloatingPointCounters must hold at least 32
            // entries.
            for (var i = 0; i < 32; i++)
                viewModel.BuffersDisplayViewModel.FloatingPointCounters[i].Prop = Translator.ToFloat(data[17], 128 + sizeof(float) * i, Endianness.MidBigEndian);

            // Counter i sits at 256 + 2i, ending with bytes 286–287 for i = 15. FixedPointCounters
            // must hold at least 16 entries.
            for (var i = 0; i < 16; i++)
                viewModel.BuffersDisplayViewModel.FixedPointCounters[i].Prop = Translator.ToUInt16(data[17], 256 + BYTES_IN_REGISTER * i, Endianness.LittleEndian);
        }

        /// <summary>
        /// Builds a map from register number to track list. Each child ITrackStateManager
        /// contributes its Address, and the device's input and output tracks are added under 7 and
        /// 24. ToDictionary and Add throw ArgumentException on a repeated key, so no two children
        /// may share an address and none may use 7 or 24.
        /// </summary>
        private void HandleCoercedIOStatuses(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var trackHandlers = viewModel.Children.OfType<ITrackStateManager>().ToDictionary(manager => manager.Address, manager => manager.Tracks);
            trackHandlers.Add(INP_ADDRESS, viewModel.InputTracks);
            trackHandlers.Add(OUT_ADDRESS, viewModel.OutputTracks);

            //Setting up status for all input tracks first and all output tracks stateSetter
            foreach (var pair in trackHandlers)
            {
                //Combining two adjacent bytes in one value for bitlevel acess
                var statusesValue = Translator.ToUInt16(data[0x10], pair.Key * BYTES_IN_REGISTER, Endianness.LittleEndian);

                // Track Address is 1-based: a track at address 3 reads bit 2 of its register. A
                // register keyed 5 comes from bytes 10–11 of frame 0x10.
                foreach (var track in pair.Value)
                    track.SetStatus = BitUtils.IsBitSet(statusesValue, track.Address - 1);
            }
        }

        /// <summary>
        /// Floats in frame 3 are read at byte offsets that are multiples of 4. Offset 448 is slot
        /// 112, 120 and 124 are slots 30 and 31, and 384 and 388 are slots 96 and 97.
        /// </summary>
        private void HandleLowFrequencyMeasurements(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            //processor temporature
            viewModel.BuffersDisplayViewModel.ProcessorTemperature = Translator.ToFloat(data[DSP_ADDRESS], 448, Endianness.MidBigEndian);

            //primary voltages
            viewModel.BuffersDisplayViewModel.InternalVoltageOne = Translator.ToFloat(data[DSP_ADDRESS], 30 * sizeof(float), Endianness.MidBigEndian);
            viewModel.BuffersDisplayViewModel.InternalVoltageTwo = Translator.ToFloat(data[DSP_ADDRESS], 31 * sizeof(float), Endianness.MidBigEndian);

            //true voltages
            viewModel.BuffersDisplayViewModel.InternalVoltageThree = Translator.ToFloat(data[DSP_ADDRESS], 96 * sizeof(float), Endianness.MidBigEndian);
            viewModel.BuffersDisplayViewModel.InternalVoltageFour = Translator.ToFloat(data[DSP_ADDRESS], 97 * sizeof(float), Endianness.MidBigEndian);

            //general plc parameters
            viewModel.BuffersDisplayViewModel.AverageArmSwitchTime = Translator.ToUInt16(data[2], 234, Endianness.LittleEndian) / 1000.0f;
            viewModel.BuffersDisplayViewModel.EstimatedOpenSwitchTime = Translator.ToUInt16(data[2], 236, Endianness.LittleEndian) / 10.0f;
            viewModel.BuffersDisplayViewModel.EstimatedCloseSwitchTime = Translator.ToUInt16(data[2], 238, Endianness.LittleEndian) / 10.0f;
        }

        /// <summary>
        /// Mode is the register at bytes 2–3 of frame 0xF. The set and its type are the two single
        /// bytes of register 4 (bytes 8 and 9). The casts do not check for defined enum members, so
        /// an unknown number is stored as an unnamed enum value.
        /// </summary>
        private void HandleDeviceStatus(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            viewModel.BuffersDisplayViewModel.Mode = (CZAZNT_OPERATING_MODE)Translator.ToUInt16(data[0xF], BYTES_IN_REGISTER, Endianness.LittleEndian);
            viewModel.BuffersDisplayViewModel.CurrentSet = (SETS)data[0xF][4 * BYTES_IN_REGISTER];
            viewModel.BuffersDisplayViewModel.CurrentSetType = (SET_TYPE)data[0xF][4 * BYTES_IN_REGISTER + 1];
        }

        /// <summary>
        /// Four 16-bit masks at bytes 0, 2, 4 and 6 of frame 0xE give green, yellow, red and
        /// flashing, and LED i uses bit i of each mask.
        /// </summary>
        private void HandleLedStates(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var greenStates = Translator.ToUInt16(data[0xE], 2 * 0, Endianness.LittleEndian);
            var yellowStates = Translator.ToUInt16(data[0xE], 2 * 1, Endianness.LittleEndian);
            var redStates = Translator.ToUInt16(data[0xE], 2 * 2, Endianness.LittleEndian);
            var flashingStates = Translator.ToUInt16(data[0xE], 2 * 3, Endianness.LittleEndian);

            // tempByte starts at 0 and is shared by all LEDs; only bits 1 and 2 are ever passed to
            // ToggleBit.
            var tempByte = (byte)0;
            for (var i = 0; i < viewModel.Leds.Length; i++)
            {
                // CZAZNT_COLOR is an RGB mask (green bit 1, red bit 2), so yellow lights both.
                var isYellow = BitUtils.IsBitSet(yellowStates, i);
                // Bit 1 is passed true for a green or yellow LED, and bit 2 for a red or yellow
                // one. If the yellow bit is set for LED 4, both are true whatever its green and
                // red bits say.
                BitUtils.ToggleBit(ref tempByte, 1, isYellow || BitUtils.IsBitSet(greenStates, i));
                BitUtils.ToggleBit(ref tempByte, 2, isYellow || BitUtils.IsBitSet(redStates, i));

                viewModel.Leds[i].CurrentColor = (CZAZNT_COLOR)tempByte;
                // Flashing does not depend on colour; it comes from bit i of the fourth mask.
                viewModel.Leds[i].IsFlashing = BitUtils.IsBitSet(flashingStates, i);
            }
        }

        private void HandleCouplerStatesAndControlSignals(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            //Combining 4 smth in one 32bit value to count statues from it
            var statusesValue = Translator.ToUInt32(data[0xD], 0, Endianness.MidLittleEndian);

            // Node i takes bits 2i and 2i+1 of the 32-bit value from bytes 0–3 of frame 0xD, so up
            // to 16 nodes fit. For example, node 3 reads bits 6–7, and 0b10 there gives state
            // index 2.
            viewModel.AvailableNodes.Indexed((item, i) =>
            {
                //Shifting statuses 2*(index) to right and take last two bits
                var actualStateIndex = (int)((statusesValue >> (i * 2)) & 3);
                var actualCouplerState = (CZAZNT_COUPLER_STATE)actualStateIndex;

                // The two-bit state is mapped to a node state. IsOpen is true for every state
                // except CLOSED, including INVALID_STATE and DISCREPANCY.
                item.State = RempaCouplerStateToNodeState(actualCouplerState);
                item.IsOpen = actualCouplerState != CZAZNT_COUPLER_STATE.CLOSED;
            });

            //Creating 9 control signals - 5 solid state relays and 4 coupler ones; Setting up their states
            var controlSignalsValue = Translator.ToUInt32(data[0xD], BYTES_IN_REGISTER * 2, Endianness.MidLittleEndian);
            // Control signal i reads bit i of the 32-bit value at bytes 4–7 of frame 0xD, which
            // does not overlap the coupler bytes.
            viewModel.BuffersDisplayViewModel.ControlSignals.Indexed((item, i) =>
            {
                item.Prop = BitUtils.IsBitSet(controlSignalsValue, i);
            });
        }

        /// <summary>
        /// Configurable children and fixed internal modules share one table in frame 0xC, and each
        /// takes the register at its Address. Address 5 reads bytes 10–11, so two modules with the
        /// same Address get the same status.
        /// </summary>
        private void HandleModulesStatuses(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var confObj = viewModel.ConfObj as CZAZNT_MLG;
            //Setting status to configurable modules
            foreach (var module in confObj.Children.OfType<CZAZNTModuleBase>())
                module.Status = Translator.ToUInt16(data[0xC], module.Address * BYTES_PER_MODULE_STATUS, Endianness.LittleEndian);

            //Setting status to non-configurable internal modules
            foreach (var module in confObj.InternalModules)
                module.Status = Translator.ToUInt16(data[0xC], module.Address * BYTES_PER_MODULE_STATUS, Endianness.LittleEndian);
        }

        private void HandleAlarmsStatuses(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var alarms = viewModel.BuffersDisplayViewModel.Alarms;

            // HardwareMalfunction is inverted: it is true when bit 7 of byte 2 in frame 0xB is
            // clear.
            viewModel.BuffersDisplayViewModel.HardwareMalfunction = !BitUtils.IsBitSet(data[0xB][2], 7);

            // Entry i reads bit i of byte 1 as its warning and bit i of byte 0 as its alarm, so
            // each byte covers eight entries.
            for (int i = 0; i < alarms.Length; i++)
            {
                var warning = BitUtils.IsBitSet(data[0xB][1], i);
                var alarm = BitUtils.IsBitSet(data[0xB][0], i);

                // Both bits equal gives null; warning alone gives true and alarm alone gives
                // false.
                if (warning == alarm)
                    alarms[i].Prop = null;
                else if (warning)
                    alarms[i].Prop = true;
                else if (alarm)
                    alarms[i].Prop = false;
            }

            // The little-endian register over bytes 2–3 puts byte 3 in the high half. Bits 14 and
            // 15 are therefore bits 6 and 7 of byte 3, while bit 7 of byte 2 read above is bit 7
            // of this register.
            var malfunctionByte = Translator.ToUInt16(data[0xB], 2, Endianness.LittleEndian);

            viewModel.BuffersDisplayViewModel.RecordersFillWarning = BitUtils.IsBitSet(malfunctionByte, 14);
            viewModel.BuffersDisplayViewModel.Malfunction = BitUtils.IsBitSet(malfunctionByte, 15);
        }

        /// <summary>
        /// Each safety module's flags are one bit in each of seven 64-bit words in frame 9 (bytes
        /// 0, 8 … 48) and three phase words in frame 10 (bytes 0, 8, 16). The module with Index n
        /// uses bit n − 1, so only Index 1–64 maps to a bit.
        /// </summary>
        private void HandleSafetyModulesStatuses(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            //Set up statuses for all safety modules
            var safetyStatusesExcitement = Translator.ToUInt64(data[9], 0, Endianness.MidLittleEndian);
            var safetyStatusesActions = Translator.ToUInt64(data[9], 8 * 1, Endianness.MidLittleEndian);
            var safetyStatusesAlarms = Translator.ToUInt64(data[9], 8 * 2, Endianness.MidLittleEndian);
            var safetyStatusesDisconnection = Translator.ToUInt64(data[9], 8 * 3, Endianness.MidLittleEndian);
            var safetyStatusesAlarmWWZ = Translator.ToUInt64(data[9], 8 * 4, Endianness.MidLittleEndian);
            var safetyStatusesLock = Translator.ToUInt64(data[9], 8 * 5, Endianness.MidLittleEndian);
            var safetyStatusesPlc = Translator.ToUInt64(data[9], 8 * 6, Endianness.MidLittleEndian);

            var excitementStatusesFirstPhase = Translator.ToUInt64(data[10], 8 * 0, Endianness.MidLittleEndian);
            var excitementStatusesSecondPhase = Translator.ToUInt64(data[10], 8 * 1, Endianness.MidLittleEndian);
            var excitementStatusesThirdPhase = Translator.ToUInt64(data[10], 8 * 2, Endianness.MidLittleEndian);

            foreach (var oneSafetyStatus in viewModel.BuffersDisplayViewModel.SafetyModulesStatuses)
            {
                var bitOffset = oneSafetyStatus.Target.Index - 1;

                oneSafetyStatus.Excitement = BitUtils.IsBitSet(safetyStatusesExcitement, bitOffset);
                oneSafetyStatus.Action = BitUtils.IsBitSet(safetyStatusesActions, bitOffset);
                oneSafetyStatus.Signalization = BitUtils.IsBitSet(safetyStatusesAlarms, bitOffset);
                oneSafetyStatus.CutOff = BitUtils.IsBitSet(safetyStatusesDisconnection, bitOffset);
                oneSafetyStatus.SignalizationWWZ = BitUtils.IsBitSet(safetyStatusesAlarmWWZ, bitOffset);
                oneSafetyStatus.Blockade = BitUtils.IsBitSet(safetyStatusesLock, bitOffset);
                oneSafetyStatus.BlockadePlc = BitUtils.IsBitSet(safetyStatusesPlc, bitOffset);
                oneSafetyStatus.ExcitementFirstPhase = BitUtils.IsBitSet(excitementStatusesFirstPhase, bitOffset);
                oneSafetyStatus.ExcitementSecondPhase = BitUtils.IsBitSet(excitementStatusesSecondPhase, bitOffset);
                oneSafetyStatus.ExcitementThirdPhase = BitUtils.IsBitSet(excitementStatusesThirdPhase, bitOffset);

                // This is the same trigger counter that HandleCountersValues reads later. Index 3
                // gives bitOffset 2, which reads bytes 4–5 of frame 17.
                oneSafetyStatus.TriggerCounter = Translator.ToUInt16(data[17], 2 * bitOffset, Endianness.LittleEndian);
            }
        }

        /// <summary>
        /// Every automation status entry reads the bit given by its own Index in the 64-bit word at
        /// bytes 0–7 of frame 8.
        /// </summary>
        private void HandleAutomaticsStatuses(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var automaticsStatuses = Translator.ToUInt64(data[8], 0, Endianness.MidLittleEndian);

            foreach (var oneAutomationStatus in viewModel.BuffersDisplayViewModel.AutomationPropertyStatuses)
                oneAutomationStatus.Value = BitUtils.IsBitSet(automaticsStatuses, oneAutomationStatus.Index);

            //Also set up a safety malfunction warning - it is in Automation Statuses field - see code below
            var safetyMalfunctionStatus = viewModel.BuffersDisplayViewModel.AutomationPropertyStatuses.FirstOrDefault(x => x.Index == 63);
            // The entry with Index 63 is then overwritten with the inverse of its bit, so a set
            // bit 63 shows as false.
            if (safetyMalfunctionStatus != null)
            {
                safetyMalfunctionStatus.Value = !BitUtils.IsBitSet(automaticsStatuses, 63);
                viewModel.BuffersDisplayViewModel.SafetyMalfunction = safetyMalfunctionStatus.Value;
            }

            // Set also when no bit-63 entry is listed, inverted like that entry.
            viewModel.BuffersDisplayViewModel.SafetyMalfunction = !BitUtils.IsBitSet(automaticsStatuses, 63);
        }

        /// <summary>
        /// Sector status i reads bit i % 8 of byte i / 8 in the array that ReverseByPairs returns
        /// for frame 7. For example, i = 10 reads bit 2 of byte 1, so that array needs at least
        /// ceil(Length / 8) bytes.
        /// </summary>
        private void HandleStructuresStatusesData(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var sectorStatuses = viewModel.ServiceData.SectorStatuses;
            var sectorStatusesBytes = data[7].ReverseByPairs();

            //Unpacking sector statuses to separate values in their array
            for (var i = 0; i < sectorStatuses.Length; i++)
                sectorStatuses[i].Prop = BitUtils.IsBitSet(sectorStatusesBytes[i / 8], i % 8);
        }

        /// <summary>
        /// Each measurement picks its frame from its Type plus 4, and its float from byte Record.Id
        /// × 4. Type 1 with Id 3 reads bytes 12–15 of frame 5. Configured, status and counter
        /// measurements all follow this same rule.
        /// </summary>
        private static void HandleMeasurementsData(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var configuredMeasurements = viewModel.MeasurementsDisplayViewModel.Measurements.Configured;
            
            //Set up all configured measurements  
            configuredMeasurements.ToList().ForEach(measurement =>
            {
                measurement.Value = Translator.ToFloat(data[(int)measurement.Type + 4], measurement.Record.Id * sizeof(float), Endianness.MidBigEndian);
            });
            
            //Set up all status measurements 
            viewModel.MeasurementsDisplayViewModel.StatusMeasurements.ToList().ForEach(measurement =>
            {
                measurement.Value = Translator.ToFloat(data[(int)measurement.Type + 4], measurement.Record.Id * sizeof(float), Endianness.MidBigEndian);
            });

            //Set up all counter measurements 
            viewModel.MeasurementsDisplayViewModel.CountersMeasurements.ToList().ForEach(measurement =>
            {
                measurement.Value = Translator.ToFloat(data[(int)measurement.Type + 4], measurement.Record.Id * sizeof(float), Endianness.MidBigEndian);
            });
        }

        /// <summary>
        /// Output track i reads bit i of register 24, which is bytes 48–49 of frame 1.
        /// </summary>
        private static void HandleOutputTracksStatesData(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var realStates = Translator.ToUInt16(data[1], 2 * OUTPUTS_MODULE_NUMBER, Endianness.LittleEndian);
            for (var i = 0; i < viewModel.OutputTracks.Length; i++)
                viewModel.OutputTracks[i].BufferActive = BitUtils.IsBitSet(realStates, i);
        }

        /// <summary>
        /// Input track i reads bit i of register 7, which is bytes 14–15 of frame 1.
        /// </summary>
        private static void HandleInputTracksStatesData(List<byte[]> data, CZAZNTViewModel viewModel)
        {
            var realStates = Translator.ToUInt16(data[1], 2 * INPUTS_MODULE_NUMBER, Endianness.LittleEndian);
            for (var i = 0; i < viewModel.InputTracks.Length; i++)
                viewModel.InputTracks[i].BufferActive = BitUtils.IsBitSet(realStates, i);
        }

        /// <summary>
        /// Maps the four named coupler states to node states; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static NODE_STATE RempaCouplerStateToNodeState(CZAZNT_COUPLER_STATE couplerState)
        {
            switch (couplerState)
            {
                case CZAZNT_COUPLER_STATE.INVALID_STATE:
                    return NODE_STATE.MAPPING_ERROR;
                case CZAZNT_COUPLER_STATE.OPENED:
                    return NODE_STATE.OPEN;
                case CZAZNT_COUPLER_STATE.CLOSED:
                    return NODE_STATE.CLOSE;
                case CZAZNT_COUPLER_STATE.DISCREPANCY:
                    return NODE_STATE.ERROR;
                default:
                    throw new ArgumentOutOfRangeException($"Invalid coupler state value");
            }

        }
    }
}
