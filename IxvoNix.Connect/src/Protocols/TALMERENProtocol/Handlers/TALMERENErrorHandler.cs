using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    ///     Handler błędów protokołu TALMEREN.
    /// </summary>
    public class TALMERENErrorHandler : FrameHandler
    {
        /// <summary>
        ///     Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="TALMERENException">
        ///     Ramka z danymi nie jest prawidłowa.
        ///     or
        ///     Ramka z danymi jest nieprawidłowa.
        ///     or
        ///     Błąd wewnętrzny jednostki.
        ///     or
        ///     Przekroczenie czasu oczekiwania.
        ///     or
        ///     Nieprawidłowa suma kontrolna.
        /// </exception>
        public override void Handle(byte[] data)
        {
            //obsługa jednej z wielu pozycji parametrów; Jeśli jeden z parametrów to odpowiedni EXX, zachodzi wyjątek
            if (data.Length > 13 && data.Skip(11).Take(data.Length - 13).All(x => x >= 0xE0 && x <= 0xE4))
            {
                switch (data[11])
                {
                    case 0xE0:
                        throw new TALMERENException(BitConverter.ToString(data)+ " Connectivity Error: E0 - Declared value was not found", 0xE0);
                    case 0xE1:
                        throw new TALMERENException(BitConverter.ToString(data)+ " Connectivity Error: E1 - Internal communication timeout", 0xE1);
                    case 0xE2:
                        throw new TALMERENException(BitConverter.ToString(data)+ " Connectivity Error: E2 - Internal communication error (SPI)", 0xE2);
                    case 0xE3:
                        throw new TALMERENException(BitConverter.ToString(data)+ " Connectivity Error: E3 -  Internal communication error (UART)", 0xE3);
                    case 0xE4:
                        throw new TALMERENException(BitConverter.ToString(data)+ " Connectivity Error: E4 - Internal communication error (Checksum)", 0xE4);
                }
            }
            else
            {
                Next?.Handle(data);
            }
        }
    }

}
