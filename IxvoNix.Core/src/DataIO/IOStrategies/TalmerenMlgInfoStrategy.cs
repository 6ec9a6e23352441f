/*
 * Reads and writes device-level info for an MLG device: program version, both passwords, serial
 * number and clock, plus any missing child program versions. FetchAsync runs its steps one after
 * another over the object's connection, and each private reader logs and falls back to a default
 * instead of throwing when no reply arrives. WriteAsync sends both passwords in one 22-byte frame
 * and then leaves the clock to the object's TimeStrategy, which must be set before either public
 * method runs.
 */
#region Using Directives

using Common.Library;

using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;

using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class TalmerenMlgInfoStrategy : IInfoStrategy
    {
        /// <summary>
        /// Used both when no password reply arrives and when a fetched password contains
        /// whitespace.
        /// </summary>
        private const string DEFAULT_PASSWORD = "0000";

        public async Task FetchAsync(MLGBase obj, CancellationToken ct)
        {
            // On a missing reply or a failed parse this stores DateTime.MinValue, the same value
            // that marks a child's version as not yet fetched.
            obj.ProgramVersion = await GetProgramVersion(obj, ct);

            var (ls1, ls2) = await GetPasswords(obj, ct);
            obj.LevelOnePassword = ls1;
            obj.LevelTwoPassword = ls2;

            // A missing reply leaves the serial as "000000" rather than its previous value.
            obj.SerialNumber = await GetSerial(obj, ct);

            await obj.TimeStrategy.FetchTimeAsync(obj, ct);

            // A child's version is still DateTime.MinValue if its version was never fetched, so
            // those versions are fetched here.
            if (obj.Children.Any(x => DateTime.Compare(x.ProgramVersion, DateTime.MinValue) == 0))
            {
                // still some local devices are not having their program version fetched
                await IOTasks.Tasks.FetchProgramVersions(obj, ct);
            }
        }

        public async Task WriteAsync(MLGBase obj, CancellationToken ct)
        {
            // A password write that is not confirmed is only logged, so the time is still sent
            // afterwards.
            await SetPasswords(obj, ct);
            await obj.TimeStrategy.SetTimeAsync(obj, ct);
        }

        private async Task<DateTime> GetProgramVersion(ConfigurationObject confObj, CancellationToken ct)
        {
            var frame = confObj.Connection.CreateFrame(null, QUESTION_TYPE.PROGRAM_VER);
            var response = await confObj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, 3);
            if (response != null)
            {
                // A null result means the reply could not be parsed as a version; a value is
                // returned at once and logged as a date.
                var programVersion = Common.Library.TALMERENUtils.ParseProgramVersion(response);
                if (programVersion.HasValue)
                {
                    DateTime value = programVersion.Value;
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, "Program version downloaded succesufully: " + value.ToString("yyyy-MM-dd"));
                    return value;
                }
                // Logs the 4 version bytes that follow the 7-byte header.
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Program version parse failed. Bytes received: " + BitConverter.ToString(response.Skip(7).Take(4).ToArray()));
                return DateTime.MinValue;
            }
            Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Program version fetch failed, no data received");
            return DateTime.MinValue;
        }

        private async Task<string> GetSerial(ConfigurationObject obj, CancellationToken ct)
        {
            var frame = obj.Connection.CreateFrame(null, QUESTION_TYPE.SERIAL);
            var response = await obj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, 3);

            if (response != null)
            {
                // For example, payload bytes 4..6 of 0x12, 0xAB and 0x05 give "12AB05"; the X2
                // format always yields two digits per byte, so the serial is six characters.
                var data = response.GetActualData(6, 22);
                // The serial is payload bytes 4..6 as six uppercase hex digits.
                var serial = data[4].ToString("X2") + data[5].ToString("X2") + data[6].ToString("X2");
                Reporter.Log(LOG_ENTRY_TYPE.INFO, "Serial number fetch succesufully: " + serial);
                return serial;
            }
            Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Serial number fetch failed");
            return "000000";
        }

        private async Task<(string, string)> GetPasswords(ConfigurationObject confObj, CancellationToken ct)
        {
            var frame = confObj.Connection.CreateFrame(null, QUESTION_TYPE.PASSWORD);
            var response = await confObj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, 3);
            // A reply is used as it is; the two 4-byte passwords are read without checking the
            // frame further.
            if (response != null)
            {
                // Each password is the 4 bytes after the header: bytes 7..10 and 11..14.
                string passOne = Encoding.UTF8.GetString(response.Skip(7).Take(4).ToArray());
                string passTwo = Encoding.UTF8.GetString(response.Skip(11).Take(4).ToArray());

                Reporter.Log(LOG_ENTRY_TYPE.INFO, "Passwords downloaded successfully.");

                // A password containing whitespace is replaced by "0000".
                if (ContainsIllegalCharacters(passOne))
                {
                    passOne = DEFAULT_PASSWORD;
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, $"First fetched password is invalid. Set to '{DEFAULT_PASSWORD}'");
                }

                if (ContainsIllegalCharacters(passTwo))
                {
                    passTwo = DEFAULT_PASSWORD;
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Second fetched password is invalid. Set to '{DEFAULT_PASSWORD}'");
                }

                return (passOne, passTwo);
            }

            // Both levels fall back to "0000" together when nothing is received.
            Reporter.Log(confObj,LOG_ENTRY_TYPE.ERROR, "Did not receive any password data");
            return (DEFAULT_PASSWORD, DEFAULT_PASSWORD);
        }

        private async Task SetPasswords(MLGBase obj, CancellationToken ct)
        {
            byte[] pass1Bytes = Encoding.UTF8.GetBytes(obj.LevelOnePassword);
            byte[] pass2Bytes = Encoding.UTF8.GetBytes(obj.LevelTwoPassword);

            // The passwords overwrite the zero bytes at indexes 1 and 5, so the payload stays 22 bytes.
            System.Collections.Generic.List<byte> payload = new System.Collections.Generic.List<byte>(new byte[22]);
            for (int i = 0; i < pass1Bytes.Length; i++) payload[1 + i] = pass1Bytes[i];
            for (int i = 0; i < pass2Bytes.Length; i++) payload[5 + i] = pass2Bytes[i];

            // The password order always uses page number 0x00.
            var frame = obj.Connection.CreateFrame(payload.ToArray(), ORDER_TYPE.PASSWORD, 0x00);

            // This write uses the caller's token and reports a missing confirmation.
            if (!await obj.Connection.ExchangeWriteAsync(frame, TALMERENUtils.IsConfirmationFrame, ct, 3))
            {
                Reporter.Log(obj, LOG_ENTRY_TYPE.ERROR, "Password write was not confirmed");
            }
        }

        /// <summary>
        /// Matches any whitespace anywhere in the string, so "12 4" or a password holding a tab is
        /// replaced, while other characters pass.
        /// </summary>
        private bool ContainsIllegalCharacters(string password)
        {
            return Regex.IsMatch(password, @"\s|\v");
        }
    }
}
