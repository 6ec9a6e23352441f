/*
 * Moves a device calendar between the ARNT_MLG model and device configuration pages, using
 * three-byte entries packed five to a page from page 48 onward. ReadCalendar fetches every page
 * through GetConfigurationHalfBlock and joins the entry bytes into one list. Only after that does
 * it clear and refill the calendar's Entries. WriteCalendar works the other way: it encodes the
 * entries with 0xFF month markers, pads them to whole pages and hands each page to
 * WriteConfigurationHalfBlock. Each page exchange is tried up to three times.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using IxvoNix.Core.DataIO;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies
{
    public class CalendarReadStrategy
    {
        /// <summary>
        /// First configuration page holding calendar entries; reads and writes both number their
        /// pages upward from here.
        /// </summary>
        public readonly int ENTRIES_START_PAGE = 48;
        public readonly int SN_STARTPAGE = 236;


        /// <summary>
        /// Returns true after a full parse. Returns null when a page cannot be fetched, the fetch
        /// is cancelled or fails, or a span count is out of range. Bad arguments throw instead.
        /// </summary>
        public bool? ReadCalendar(ConfigurationObject obj, System.Threading.CancellationToken ct)
        {
            if (obj == null) throw new NullReferenceException("Input configuration object was null");
            if (obj.Connection == null) throw new ArgumentException("Connection object is null");
            var myInstance = obj as ARNT_MLG;
            if (myInstance == null) throw new ArgumentException("Input object was not ARNT device");
            if (myInstance.Calendar == null) throw new NullReferenceException("Calendar was null");
            ct.ThrowIfCancellationRequested();

            List<byte> payloadList = new List<byte>();

            try
            {
                // Reads pages 48 through 254: 207 pages of 15 entry bytes each, so 3105 bytes or
                // 1035 entries.
                for (int i = ENTRIES_START_PAGE; i < 255; i++)
                {
                    ct.ThrowIfCancellationRequested();

                    var half1 = GetConfigurationHalfBlock(obj, (byte)i, ct);
                    // A single page without a response ends the read before Entries is cleared, so
                    // the calendar keeps its old entries.
                    if (half1 == null) return null;

                    // Drops the response's first byte and keeps the next five three-byte entries.
                    payloadList.AddRange(half1.Skip(1).Take(3 * 5));
                } 
            }
            catch (OperationCanceledException)
            {
                Reporter.Log(this, Reporter.TYPE.ERROR, "Calendar fetch cancelled",null);
                Reporter.Status(obj, Reporter.STATUS.ERROR, "Przerwano pobieranie konfiguracji.");
                return null;
            }
            catch (Exception e)
            {
                Reporter.Log(this, Reporter.TYPE.ERROR, "Calendar fetch failed " + e.GetType().FullName, null);
                Reporter.Status(obj, Reporter.STATUS.ERROR, "Pobieranie konfigracji nie powiodło się.");
                return null;
            }

            var _calendar = myInstance.Calendar;


            // Cleared only once every page has arrived, so a later parse failure leaves the
            // entries added up to that point.
            _calendar.Entries.Clear();

            // A yearly calendar starts in January and advances one month at each marker. Any other
            // type starts at 0, so its first marker ends parsing and all its entries get month 0.
            int monthcounter = (_calendar.CalendarType == CALENDAR_TYPE.YEARLY) ? (1) : (0);

            //parse bytes back in to logical formatting
            for (int i = 0; i < payloadList.Count; i += 3)
            {
                // This check sits outside the try, so cancellation here reaches the caller as an
                // exception rather than a null result.
                ct.ThrowIfCancellationRequested();
                // An entry whose first byte is 0xFF starts the next month, and after December
                // parsing stops. The marker itself is not parsed as an entry.
                if (payloadList[i] == 0xFF) {
                    if(monthcounter<=0)break;
                    monthcounter++;
                    if (monthcounter > 12) break;
                    continue;
                }

                // The top two bits of the first byte select the coil measurement type.
                var coilMeasType = payloadList[i] >> 6 & 0x3;
                byte tHigh = (byte)(payloadList[i] & 0x3F);
                byte tLow = payloadList[i + 1];
                // The 6-bit field is the high byte and the next byte the low one.
                // For example, bytes 0x01 0x02 give 258.
                ushort totalminutes = BitConverter.ToUInt16(new byte[]{tLow, tHigh}, 0);
                // A count above 8928 aborts with null and keeps the entries already added.
                if (totalminutes > 8928) {
                    Reporter.Log(this, Reporter.TYPE.ERROR, string.Format("Parser error total minutes was out of range : {0}", totalminutes), null);
                    return null;
                }
                // The third byte stores the voltage in hundreds; for example, 0x64 becomes 10000.
                var targetvoltage = payloadList[i + 2] * 100;


                var calendarEntry = new CalendarEntry()
                {
                    CoilMeasurementType = (COIL_MEASUREMENT_TYPE)coilMeasType,
                    TargetVoltage = targetvoltage,
                    TotalFiveMinutesSpans = totalminutes,
                    Month = (MONTH)monthcounter
                };

                _calendar.Entries.Add(calendarEntry);

            }
            return true;
        }


        /// <summary>
        /// Returns true when there is nothing to write or every page is acknowledged. A false
        /// result can follow pages that were already written.
        /// </summary>
        public bool WriteCalendar(ConfigurationObject obj, System.Threading.CancellationToken ct)
        {
            if (obj == null) throw new NullReferenceException("Input configuration object was null");
            if (obj.Connection == null) throw new ArgumentException("Connection object is null");
			var myInstance = obj as ARNT_MLG;
			if (myInstance == null) throw new ArgumentException("Input object was not ARNT device");
            if (myInstance.Calendar == null) throw new NullReferenceException("Calendar was null");
            ct.ThrowIfCancellationRequested();

            List<byte[]> payloadList = new List<byte[]>();

            var calendar = myInstance.Calendar; 
            // An empty calendar writes no pages, so the device keeps what it had.
            if (calendar.Entries.Count <= 0) {
                return true;        //w razie braku pozycji, zaliczamy zapis -- zakładając, że wszystko jest ok
            }

            // Entries are taken in list order, and the first entry's month decides how many empty
            // months lead the data. For example, March gives two 0xFF markers, for January and
            // February.
            int firstMonth = (int)calendar.Entries[0].Month;

            for (int i = 1; i < firstMonth; i++) {
                payloadList.Add(new byte[]{0xFF, 0xFF, 0xFF});
            }
                
            int monthcounter = firstMonth;//wskaźnik na aktualnie przetwarzany miesiąc
            foreach (var calendarEntry in calendar.Entries)
            {

                // A marker is added only when the month rises, and only one however many months
                // are skipped. An entry whose month is lower than the current one is written
                // without a marker.
                if ((int)calendarEntry.Month > monthcounter)
                {
                    payloadList.Add(new byte[] { 0xFF,0XFF,0XFF});
                    monthcounter = (int)calendarEntry.Month;
                }

                var tempentry = new byte[3];

                // Dividing by 100 drops any remainder, the reverse of the multiply in
                // ReadCalendar.
                tempentry[2] = (byte)(calendarEntry.TargetVoltage / 100);
                var ms = BitConverter.GetBytes(calendarEntry.TotalFiveMinutesSpans);
                // On a little-endian host ms[0] is the low byte. It goes to byte 1 and the high
                // byte to byte 0, as ReadCalendar expects.
                tempentry[1] = ms[0];
                tempentry[0] = ms[1];
                // The high 6 bits of the span count share byte 0 with the 2-bit coil type in the
                // top bits.
                tempentry[0] &= 0x3F;
                tempentry[0] |= (byte)((byte)calendarEntry.CoilMeasurementType << 6);

                payloadList.Add(tempentry);
            }
            // A final marker closes the last month.
            payloadList.Add(new byte[] {0xFF, 0xFF, 0xFF});
            // Pads with zero entries to a multiple of five. For example, seven entries and one
            // marker make eight, padded to ten, which gives two pages.
            while (payloadList.Count % (5) != 0) {
                payloadList.Add(new byte[]{0,0,0});
            }
            //Grupowanie po 5 wpisów, zmiana na strony
            List<PageInfo> calendarPages = new List<PageInfo>();

            int StartPage = ENTRIES_START_PAGE;

            for (int i = 0; i < payloadList.Count; i+=5)
            {
                // Entries fill bytes 1 to 15 of each 22-byte page; byte 0 and bytes 16 to 21 stay
                // zero.
                byte[] calendarPagePayload=new byte[22];
                for (int j = 1; j <= 15; j+=3)
                {
                    // j takes the values 1, 4, 7, 10 and 13, so (j - 1) / 3 picks entries i to i +
                    // 4.
                    Array.Copy(payloadList[i + (j - 1) / 3], 0, calendarPagePayload, j, 3);
                }
                calendarPages.Add(new PageInfo(StartPage++, calendarPagePayload));
            }
            bool success = true;
            foreach (var halfPage in calendarPages)
            {
                // &= does not short-circuit, so every page is attempted even after one fails.
                success &= WriteConfigurationHalfBlock(myInstance, halfPage, ct);
            }
            return success;
        }

        private byte[] GetConfigurationHalfBlock(ConfigurationObject obj, byte blockID, System.Threading.CancellationToken ct)
        {
            // The request is built once and reused for each attempt. Exceptions from Exchange are
            // not caught here and reach ReadCalendar's handlers.
            var request = obj.Connection.CreateFrame(null, IxvoNix.Connect.QUESTIONTYPE.CONFIG_READ_REQ, blockID);
            byte[] response = null;
            for (int i = 0; i < 3; i++)
            {
                ct.ThrowIfCancellationRequested();
                response = obj.Connection.Exchange(request, IxvoNix.Connect.REQUESTTYPE.QUESTION);
                if (response != null) return response;
            }

            // null after three attempts without a response.
            return null;
        }

        /// <summary>
        /// Returns true once a response's bytes after the first seven are all 0xD5. A response of
        /// seven bytes or fewer leaves an empty payload, which All accepts.
        /// </summary>
        private bool WriteConfigurationHalfBlock(ConfigurationObject obj, PageInfo halfPage, System.Threading.CancellationToken ct)
        {
            var success = false;
            for (int i = 0; i < 3; i++)
            {
                try
                {

                    ct.ThrowIfCancellationRequested();
                    //zapis konfiguracji
                    var request = obj.Connection.CreateFrame(halfPage.Data, IxvoNix.Connect.ORDERTYPE.CONFIG_WRITE_ORDER, (byte)halfPage.PageNum);

                    byte[] response = obj.Connection.Exchange(request, IxvoNix.Connect.REQUESTTYPE.ORDER);

                    byte[] payload = response?.Skip(7).ToArray();

                    if (payload?.All(x => x == 0xD5) == true)
                    {
                        success = true;
                        break;
                    }
                }
                catch (TimeoutException x)
                {
                    // Timeouts and protocol errors are reported and the next attempt follows; any
                    // other exception, cancellation included, leaves the method.
                    Reporter.Status(this, Reporter.STATUS.ERROR, x.Message);
                }
                catch (Connect.Protocols.TALMEREN.TALMERENException x)
                {
                    Reporter.Status(this, Reporter.STATUS.ERROR, x.Message);
                    Reporter.Log(this, Reporter.TYPE.ERROR, x.Message, null);
                }
            }
            return success;
        }
    }
}
