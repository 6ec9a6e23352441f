/*
 * Decodes sixteen buffer pages of a NAD module into per-track measurements. Each page holds one
 * value per track starting at byte 1, so track i sits at offset i*2+1. Scaled angle, frequency and
 * period values are converted here. A delta to the module's reference value is computed when a
 * reference is set, and a track state is derived from the alarm bits. Finally the reserve page is
 * read again at fixed offsets for power figures.
 */
using Common.Library;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class NADBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// Worked values for the scalings: a raw angle of 91 gives 45.5 degrees, a raw frequency of
        /// 4998 gives 49.98, and a raw period of 2048 times PERIOD_CONSTANT gives 20.0.
        /// </summary>
        private const int ANGLE_DEGREES_DIVIDER = 2;
        private const int FREQ_DEGREES_DIVIDER = 100;

        private const double RADIANS_CONSTANT = 0.0003834951969714103;  
        private const double PERIOD_CONSTANT = 0.009765625;

        /// <summary>
        /// Each listed index i reads offset i*2+1 of every page and writes Tracks[i], so both the
        /// pages and Tracks must reach the highest index; the sequence is enumerated again on each
        /// call.
        /// </summary>
        private IEnumerable<int> _tracksNums;

        public NADBufferHandlerStrategy() : this(Enumerable.Range(0, 8))
        {
        }

        public NADBufferHandlerStrategy(IEnumerable<int> tracksNums)
        {
            _tracksNums = tracksNums;
        }

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            NADViewModel vm = client as NADViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            // All sixteen pages are indexed below, so fewer than sixteen ends the call with
            // nothing updated.
            if (data?.Count < 16)
            {
                return;
            }

            // 1 - bufor - SRREDNIA WARTOSC WIELKOSCI
            //2 - bufor - SRREDNIA WARTOSC KATA
            // 3 - bufor - wartosc CHWILOWA wielkosci
            // 4 - bufor - wartosc CHWILOWA kata

            foreach (int i in _tracksNums)
            {
                // Track 3, for example, reads its values starting at byte offset 7 of each page.
                var idx = i * 2 + 1;
                vm.Tracks[i].AltCurrentSecondaryAverage = Translator.ToUInt16(data[0], idx);
                vm.Tracks[i].DirCurrentSecondaryAverage = Translator.ToInt16(data[1], idx);

                vm.Tracks[i].AltCurrentSecondaryActual = Translator.ToUInt16(data[2], idx);
                vm.Tracks[i].DirCurrentSecondaryActual = Translator.ToInt16(data[3], idx);

                // 5 - bufor - SRREDNIA WARTOSC WIELKOSCI
                //6 - bufor - SRREDNIA WARTOSC KATA
                // 7 - bufor - wartosc CHWILOWA wielkosci
                // 8 - bufor - wartosc CHWILOWA kata

                vm.Tracks[i].AltCurrentPrimaryAverage = Translator.ToUInt16(data[4], idx);
                vm.Tracks[i].DirCurrentPrimaryAverage = Translator.ToInt16(data[5], idx);

                vm.Tracks[i].AltCurrentPrimaryActual = Translator.ToUInt16(data[6], idx);
                vm.Tracks[i].DirCurrentPrimaryActual = Translator.ToInt16(data[7], idx);

                // 9 - bufor - bufor rezerwowy
                //10 - bufor - bufor rezerwowy
                // 11 - bufor - RADIANS wartosc k¹ta
                //12 - bufor - DEGREES wartosc k¹ta

                vm.Tracks[i].ReserveBufor_1 = Translator.ToUInt16(data[8], idx);
                vm.Tracks[i].ReserveBufor_2 = Translator.ToUInt16(data[9], idx);

                vm.Tracks[i].AngleRadians = Translator.ToInt16(data[10], idx) * RADIANS_CONSTANT;
                vm.Tracks[i].AngleDegrees = Translator.ToInt16(data[11], idx) / (double)ANGLE_DEGREES_DIVIDER;

                // 13 - bufor - FREQUENCY wartosc naturalna czêstotliwoœci w Hz * 100
                //14 - bufor - PERIOD wartosc naturalna wyra¿ona w ms * 1024
                // 15 - bufor - wartosc harmoniczna THD w %
                // 16 - bufor - ALARM I INF

                vm.Tracks[i].Frequency = Translator.ToUInt16(data[12], idx) / (double)FREQ_DEGREES_DIVIDER;
                vm.Tracks[i].Period = Translator.ToUInt16(data[13], idx) * PERIOD_CONSTANT;
                vm.Tracks[i].TotalHarmonicDistorsion = Translator.ToUInt16(data[14], idx);

                //Calculate Delta
                if (vm.ReferenceValue > 0)
                {
                    var track = vm.Tracks[i].RepresentedTrack;

                    // Flag 0 of the represented track picks the compared reading: either the
                    // absolute signed directional value, or the unsigned alternating value widened
                    // to int.
                    var mod = track.Flags[0].Prop
                        ? Math.Abs(vm.Tracks[i].DirCurrentSecondaryActual)
                        : Convert.ToInt32(vm.Tracks[i].AltCurrentSecondaryActual);
                    // With a reference of 1000 and a chosen reading of 950 or 1050, Delta is 50
                    // either way; a reference of 0 or below leaves Delta at its previous value.
                    vm.Tracks[i].Delta = Math.Abs(vm.ReferenceValue - mod);
                }


                

                    // Only a single byte is read here, not a two-byte value; BitArray puts its
                    // least significant bit at index 0, and each of the eight bits goes to the
                    // alarm of the same index.
                    BitArray alarmInfoBitSet = new BitArray(new byte[] { data[15][idx] });

                    vm.Tracks[i].Alarms[0].Prop = alarmInfoBitSet[0];
                    vm.Tracks[i].Alarms[1].Prop = alarmInfoBitSet[1];
                    vm.Tracks[i].Alarms[2].Prop = alarmInfoBitSet[2];
                    vm.Tracks[i].Alarms[3].Prop = alarmInfoBitSet[3];
                    vm.Tracks[i].Alarms[4].Prop = alarmInfoBitSet[4];
                    vm.Tracks[i].Alarms[5].Prop = alarmInfoBitSet[5];
                    vm.Tracks[i].Alarms[6].Prop = alarmInfoBitSet[6];
                    vm.Tracks[i].Alarms[7].Prop = alarmInfoBitSet[7];

                    //set bufferActive from record in bufers

                    vm.Tracks[i].BufferActive = alarmInfoBitSet[5];

                    // Bit 5 wins over bit 4, so a byte with both set (0x30) reports ACTIVE, not
                    // OVERFLOW; with neither set the state is NORMAL.
                    if (alarmInfoBitSet[5])
                    {
                        //track is in active mode
                        vm.Tracks[i].State = NAD_TRACK_STATE.ACTIVE;
                    }
                    else if (alarmInfoBitSet[4])
                    {
                        //track is in overflow mode
                        vm.Tracks[i].State = NAD_TRACK_STATE.OVERFLOW;
                    }
                    else
                    {
                        //track is in normal state
                        vm.Tracks[i].State = NAD_TRACK_STATE.NORMAL;
                    }


            }

            #region alt power 

            // Read from page 8 at fixed offsets regardless of _tracksNums, so these are the same
            // bytes decoded above as ReserveBufor_1 for tracks 0 to 7.
            vm.PowerValues.AlternatingPowerP1 = Translator.ToUInt16(data[8], 1);
            vm.PowerValues.AlternatingPowerP2 = Translator.ToUInt16(data[8], 3);
            vm.PowerValues.AlternatingPowerP3 = Translator.ToUInt16(data[8], 5);
            vm.PowerValues.AlternatingPowerP4 = Translator.ToUInt16(data[8], 7);

            // Integer division truncates toward zero before the cast, so a raw -5 gives -2 and a
            // raw 5 gives 2.
            vm.PowerValues.AlternatingAngleDiffP1 = (short)(Translator.ToInt16(data[8], 9) / 2);
            vm.PowerValues.AlternatingAngleDiffP2 = (short)(Translator.ToInt16(data[8], 11) / 2);
            vm.PowerValues.AlternatingAngleDiffP3 = (short)(Translator.ToInt16(data[8], 13) / 2);

            vm.PowerValues.AlternatingPowerTotal = Translator.ToUInt16(data[8], 15);

            #endregion
        }
    }
}
