/*
 * Holds an LED's duplication settings and converts them to and from raw device bytes. Logic points
 * travel as one 18-byte array: fifteen point numbers, fifteen negation bits packed into bytes 15
 * and 16, and the color in byte 17. Track duplications travel as a pair of arrays, module
 * addresses and per-module track bitmaps, which are resolved against modules found from the top of
 * the parent hierarchy. Each read method clears its collection before refilling it, and each write
 * method pads unused slots with 0xff.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public class LED : TrackBase, IUsesTrackDuplication, IUsesLogicPointsDuplication, ILED
    {
        private bool usesTrackDuplication;

        private LEDColor color;

        private SafeObservableCollection<LogicalPointDuplication> logicalPointDuplications;

        private SafeObservableCollection<TrackDuplication> trackSignalDuplications;

        public bool UsesTrackDuplication
        {
            get { return usesTrackDuplication; }
            set { SetProperty(ref usesTrackDuplication, value); }
        }

        [Parameter(LEDColor.BLUE, LEDColor.GREEN)]
        public LEDColor Color
        {
            get { return color; }
            set { SetProperty(ref color, value); }
        }

        [Parameterizable]
        public SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications
        {
            get { return logicalPointDuplications; }
            set { SetProperty(ref logicalPointDuplications, value); }
        }
        
        /// <summary>
        /// Explicit interface member; the as-cast gives null when the parent does not implement
        /// IManagesLogicPointsDuplications.
        /// </summary>
        IManagesLogicPointsDuplications IUsesLogicPointsDuplication.Parent => this.Parent as IManagesLogicPointsDuplications;
        
        [Parameterizable]
        public SafeObservableCollection<TrackDuplication> TrackSignalDuplications
        {
            get { return trackSignalDuplications; }
            set { SetProperty(ref trackSignalDuplications, value); }
        }

        /// <summary>
        /// Expects at least 18 bytes. Slots holding 0xff are empty and skipped. The negation bit
        /// for slot i sits in byte 15 + i / 8 at bit i % 8, so slot 9 uses bit 1 of byte 16. When
        /// UsesTrackDuplication is true no points are added, but the color is still read.
        /// </summary>
        public void TranslateLogicPoints(byte[] rawData)
        {
            LogicalPointDuplications.Clear();

            for (int i = 0; i < 15; i++)
            {
                if (!UsesTrackDuplication && rawData[i] != 0xff)
                {
                    var triggerUnit = new LogicalPointDuplication()
                    {
                        Number = rawData[i],
                        IsNegation = BitUtils.IsBitSet(rawData[15 + i / 8], i % 8)
                    };

                    LogicalPointDuplications.Add(triggerUnit);
                }
            }

            Color = (LEDColor)rawData[17];
        }

        /// <summary>
        /// rawData[0] holds module addresses and rawData[1] the matching track bitmaps; slots 1 to
        /// 15 are read. Candidate modules are the children of the hierarchy top that implement
        /// IHasTracks, plus the top itself if it does; with no parent, none are found.
        /// </summary>
        public void TranslateTrackDuplications(params byte[][] rawData)
        {
            byte[] moduleAddresses = rawData[0]; // Duplication module addresses            
            byte[] tracksMap = rawData[1]; // Duplication modules bools            

            List<IHasTracks> modules = new List<IHasTracks>();

            if (this.Parent != null)
            {
                modules = this.Parent.GetHierarchyTop()
                    .Children.OfType<IHasTracks>().ToList();

                var topParent = this.Parent.GetHierarchyTop() as IHasTracks;

                if (topParent != null)
                {
                    modules.Add(topParent);
                }
            }

            TrackSignalDuplications.Clear();

            for (int i = 1; i < 16; i++)
            {
                if (moduleAddresses[i] != 0xff)
                {
                    // An unknown address yields eight nulls, so each set bit becomes a new
                    // duplication built from the address and the 1-based track number; a bitmap of
                    // 0x05 gives tracks 1 and 3.
                    TrackBase[] tracks = modules.FirstOrDefault(x => x.Address == moduleAddresses[i])?.GetTracks().ToArray() ?? new TrackBase[8];

                    for (byte j = 0; j < 8; j++)
                    {
                        if (BitUtils.IsBitSet(tracksMap[i], j))
                        {
                            if (tracks[j] != null)
                            {
                                TrackSignalDuplications.Add(TrackDuplication.CreateFromTrack(tracks[j]));
                            }
                            else
                            {
                                TrackSignalDuplications.Add(TrackDuplication.CreateNew(moduleAddresses[i], Convert.ToByte(j + 1)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the first 15 duplications into slots 0 to 14, each setting only the bit for its
        /// own track, so Address 3 gives bitmap 0x04. Further entries are dropped, and unused slots
        /// get address 0xff and an empty bitmap.
        /// </summary>
        public byte[][] TranslateTrackDuplications()
        {
            byte[][] output = new byte[][]
            {
                new byte[15],
                new byte[15],
            };

            for (int i = 0; i < 15; i++)
            {
                if (i < trackSignalDuplications.Count)
                {
                    output[0][i] = trackSignalDuplications[i].ParentAddress;
                    BitUtils.SetBit(ref output[1][i], trackSignalDuplications[i].Address - 1);
                }
                else
                {
                    output[0][i] = 0xff;
                    output[1][i] = 0x00;
                }
            }

            return output;
        }

        /// <summary>
        /// Inverse of the byte-array reader: the first 15 points fill slots 0 to 14, and ToggleBit
        /// with false clears the negation bit of each empty slot, so the result depends only on the
        /// collection.
        /// </summary>
        public byte[] TranslateLogicPoints()
        {            
            byte[] output = new byte[18];

            for (int i = 0; i < 15; i++)
            {
                if (LogicalPointDuplications.Count > i)
                {
                    output[i] = LogicalPointDuplications[i].Number;
                    BitUtils.ToggleBit(ref output[15 + i / 8], i % 8, LogicalPointDuplications[i].IsNegation);
                }
                else
                {
                    output[i] = 0xff;
                    BitUtils.ToggleBit(ref output[15 + i / 8], i % 8, false);
                }
            }
                       
            output[17] = (byte)Color;

            return output;
        }

        /// <summary>
        /// Both collections are created here because the Translate methods use them without null
        /// checks.
        /// </summary>
        [JsonConstructor]
        public LED()
        {
            LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>();
            TrackSignalDuplications = new SafeObservableCollection<TrackDuplication>();
        }        
    }
}
