/*
 * Builds the module tree of a ZSZ hybrid device. It clones the device template that matches the
 * connection's resolved ID, requests two logic-tree frames and decodes their slot bytes into
 * module objects. It then attaches those modules as children and asks each real module for its
 * program date. The overload of TranslateHybridPresenceList that takes positions does the reverse
 * and packs a layout into the same two frames. In every slot byte the address field is followed by
 * the case number in bit 6 and the double flag in bit 7; the bytes 0x00 and 0xFF mark an empty
 * slot.
 */
using Common.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IxvoNix.Connect;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MAI.Concrete.NAD;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class HybridLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        public MLGBase FetchLogicalTree(DeviceConnection conn, CancellationToken ct, 
            Action<object, Reporter.STATUS, string> progressReportAction)
        {
            MLGBase dev;

            // The template is cloned so that children added below never touch the shared database
            // entry. An unknown ID leaves dev null.
            if ((dev = (MLGBase)ConfigurationObjectDatabase.instance
                .Devices.Find(x => x.ID == conn.ResolvedID)?.Clone()) == null)
            {
                Reporter.Log(this, Reporter.TYPE.ERROR, $"Could not find device of ID:{conn.ResolvedID}");
                throw new NullReferenceException();
            }

            ZSZ_MLG device;
            // Only a ZSZ_MLG receives the hybrid children, so any other device type is logged and
            // rejected.
            if ((device = dev as ZSZ_MLG) == null)
            {
                Reporter.Log(this, Reporter.TYPE.ERROR, $"Device was not ZSZ:{conn.ResolvedID}");
                throw new ArgumentException();
            }

            byte[] req;

            var receivedFrames = new List<byte[]>();

            // Frames 2 and 3 are requested in that order, and the decoder reads receivedFrames[0]
            // as frame 2 and receivedFrames[1] as frame 3.
            for (byte frameNumber = 2; frameNumber <= 3; frameNumber++)
            {
                req = conn.CreateFrame(null, QUESTIONTYPE.LOGICTREE, frameNumber);

                // Each frame gets up to three tries. The first non-null reply is kept with its
                // first six bytes dropped, so index 1 of a stored frame is byte 7 of the reply.
                for (int i = 0; i < 3; i++)
                {
                    var received = conn.Exchange(req, REQUESTTYPE.COMMAND);
                    if (received != null)
                    {
                        received = received.Skip(6).ToArray();
                        receivedFrames.Add(received);
                        break;
                    }
                }
            }

            // If either frame went unanswered, the device comes back with no children, and the
            // caller gets a status and log entry instead of an exception.
            if (receivedFrames.Count != 2)
            {
                Reporter.Status(this, Reporter.STATUS.ERROR, "Nie udało się pobrać struktury logicznej urządzenia");
                Reporter.Log( this, Reporter.TYPE.ERROR, $"Could not get two frames of configuration!");
                return device;
            }

            var parsedTree = TranslateHybridPresenceList(receivedFrames);

            foreach (var o in parsedTree)
            {
                device.AddChild(o);
            }

            device.IsTwoCase = device.Children.Any(x => x.IsDouble);
            device.ReassignParentStatus();
            device.RestoreOrder();
            device.ChangeConnection(conn);
            
            // The version query runs after the children are attached and the connection is
            // assigned. It goes through each child's own Connection and skips virtual modules.
            foreach (var o in parsedTree)
            {
                if (!o.IsVirtual)
                {

                    var request = o.Connection.CreateFrame(null, QUESTIONTYPE.VERSION, 0x00);

                    // The loop retries only while the reply is null, so any reply ends it after a
                    // single parse attempt.
                    for (int i = 0; i < 5; i++)
                    {
                        var response = o.Connection.Exchange(request, REQUESTTYPE.COMMAND);
                        if (response != null)
                        {
                            try
                            {
                                // Byte 7 holds the hundreds of the year and byte 8 the remainder,
                                // so 12 and 34 give 1234. Out-of-range parts, a day past the
                                // month's end (DateTime throws) or a reply too short for index 10
                                // all leave ProgramVersion unset.
                                int year = (response[7] * 100) + response[8];
                                int month = response[9];
                                int day = response[10];
                                if (year < 1 || year > 9999) break;
                                if (month < 1 || month > 12) break;
                                if (day < 1 || day > 31) break;
                                
                                o.ProgramVersion = new DateTime(year, month, day);
                            }
                            catch
                            {
                                break;
                            }
                            break;
                        }
                    }
                } 
            }
            progressReportAction.Invoke(this, Reporter.STATUS.NORMAL, "Zakończono pobieranie struktury logicznej urządzenia");
            return device;
        }

        /// <summary>
        /// Fills the given clone in place from one slot byte and returns the same instance, marked
        /// virtual and carrying the virtual fetcher and writer.
        /// </summary>
        static ConfigurationObject ConstructVirtualModule(ConfigurationObject moduleToAdd, byte data)
        {
            moduleToAdd.Address = (byte) BitUtils.TakeBits(data, 0, 6);
            moduleToAdd.CaseNumber = (byte) (BitUtils.IsBitSet(data, 6) ? 1 : 0);
            moduleToAdd.IsDouble = BitUtils.IsBitSet(data, 7);
            moduleToAdd.IsVirtual = true;
            moduleToAdd.FetcherStrategy = new VirtualDeviceConfigurationFetcher();
            moduleToAdd.WriterStrategy = new VirtualDeviceConfigurationWriter();
            return moduleToAdd;
        }

        /// <summary>
        /// Decodes the bits the same way but keeps IsVirtual and the strategies of the cloned
        /// template.
        /// </summary>
        static ConfigurationObject ConstructRealModule(ConfigurationObject moduleToAdd, byte moduleData)
        {
            moduleToAdd.Address = (byte) BitUtils.TakeBits(moduleData, 0, 6);
            moduleToAdd.CaseNumber = (byte) (BitUtils.IsBitSet(moduleData, 6) ? 1 : 0);
            moduleToAdd.IsDouble = BitUtils.IsBitSet(moduleData, 7);
            return moduleToAdd;
        }

        /// <summary>
        /// Needs at least 17 bytes in data[0] and data[1], and byte 0 of each is never read. Frame
        /// 2 slots 1–8 are MWE and 9–16 are WSM, all virtual. Frame 3 slots 1–3 are virtual
        /// SOLVATIX, 4–11 are NAD, 12 is one MWE named Zasilacz and 13–16 are ZSZFront. For
        /// example, 0xC5 has bits 6 and 7 set and gives case 1 with IsDouble true.
        /// </summary>
        public static List<ConfigurationObject> TranslateHybridPresenceList(List<byte[]> data)
        {
            var result = new List<ConfigurationObject>();

            ConfigurationObject item = null;
            for (int dataFragment = 1; dataFragment <= 8; dataFragment++)
            {
                if (data[0][dataFragment] == 0xFF || data[0][dataFragment] == 0x00) continue;
                item = ConfigurationObjectDatabase.GetModule<MWE_Model>().Clone<MWE_Model>();
                result.Add(ConstructVirtualModule(item, data[0][dataFragment]));
            }

            for (int dataFragment = 9; dataFragment <= 16; dataFragment++)
            {
                if (data[0][dataFragment] == 0xFF || data[0][dataFragment] == 0x00) continue;
                item = ConfigurationObjectDatabase.GetModule<WSM_Model>().Clone<WSM_Model>();
                result.Add(ConstructVirtualModule(item, data[0][dataFragment]));
            }

            for (int dataFragment = 1; dataFragment <= 3; dataFragment++)
            {
                if (data[1][dataFragment] == 0xFF || data[1][dataFragment] == 0x00) continue;
                item = ConfigurationObjectDatabase.GetModule<SOLVATIX_Model>().Clone<SOLVATIX_Model>();
                result.Add(ConstructVirtualModule(item, data[1][dataFragment]));
            }

            for (int dataFragment = 4; dataFragment <= 11; dataFragment++)
            {
                if (data[1][dataFragment] == 0xFF || data[1][dataFragment] == 0x00) continue;
                item = ConfigurationObjectDatabase.GetModule<NAD_Model>().Clone<NAD_Model>();
                item = ConstructRealModule(item, data[1][dataFragment]);
                // Only NAD modules get the ZSZ service strategy, whose PreWrite and PostWrite wrap
                // a configuration write.
                item.ServiceStrategy = new ZSZServiceStrategy();
                result.Add(item);
            }

            if (data[1][12] != 0xFF && data[1][12] != 0x00)
            {
                item = ConfigurationObjectDatabase.GetModule<MWE_Model>().Clone<MWE_Model>();
                item.Name = "Zasilacz";
                result.Add(ConstructRealModule(item, data[1][12]));
            }

            for (int dataFragment = 13; dataFragment <= 16; dataFragment++)
            {
                if (data[1][dataFragment] == 0xFF || data[1][dataFragment] == 0x00) continue;
                item = ConfigurationObjectDatabase.GetModule<ZSZFront_Model>().Clone<ZSZFront_Model>();
                result.Add(ConstructRealModule(item, data[1][dataFragment]));
            }
            
            return result;
        }


        /// <summary>
        /// Each position goes into the next slot for its module type, in layout order, inside a
        /// 44-byte buffer that becomes two 22-byte frames. Offsets above 21 are second-frame
        /// offsets plus 22, so 26, 34 and 35 are bytes 4, 12 and 13. Unused slots stay 0x00, and
        /// any other module type is ignored.
        /// </summary>
        public static List<byte[]> TranslateHybridPresenceList(List<Position> layout)
        {
            int MWE_p = 1;
            int WSM_p = 9;
            // Offset 23 is byte 1 of the second frame, matching where SOLVATIX slots are read in the
            // other direction.
            int SOLVATIX_p = 23;
            int NAD_p = 26;
            int MPW_p = 34;
            int ZSZFront_p = 35;

            byte[] memory = new byte[44];

            foreach (var p in layout)
            {
                if (p.Module == typeof(MWE_Model))
                {
                    memory[MWE_p++] = CalculateValue(p);
                }
                else if (p.Module == typeof(WSM_Model))
                {
                    memory[WSM_p++] = CalculateValue(p);
                }
                else if (p.Module == typeof(SOLVATIX_Model))
                {
                    memory[SOLVATIX_p++] = CalculateValue(p);
                }
                else if (p.Module == typeof(NAD_Model))
                {
                    memory[NAD_p++] = CalculateValue(p);
                }
                else if (p.Module == typeof(MPW_Model))
                {
                    memory[MPW_p++] = CalculateValue(p);
                }
                else if (p.Module == typeof(ZSZFront_Model))
                {
                    memory[ZSZFront_p++] = CalculateValue(p);
                }
            }

            return new List<byte[]>
            {
                memory.Take(22).ToArray(),
                memory.Skip(22).ToArray()
            };
        }

        /// <summary>
        /// Starts from the address, then writes bit 6 from CaseNumber &gt; 0 and bit 7 from
        /// IsDouble, so CaseNumber 2 encodes as case 1. Address 0 with both flags clear yields
        /// 0x00, which the decoder treats as an empty slot.
        /// </summary>
        private static byte CalculateValue(Position pos)
        {
            byte val = pos.Address;
            BitUtils.ToggleBit(ref val, 6, pos.CaseNumber > 0 ? true : false);
            BitUtils.ToggleBit(ref val, 7, pos.IsDouble);
            return val;
        }

    }
}
