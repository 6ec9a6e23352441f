/*
 * Static helpers that show WPF message boxes about moving a PLC program to and from a device. The
 * informational and error methods report a finished upload or download, a failure, or a missing
 * connection, and each waits until the box is dismissed. The two confirmation methods ask a Yes/No
 * question before the program is written to the device or erased from it.
 */
using System.Windows;

namespace IxvoNix.Logic.Services
{
    /// <summary>
    /// Every dialog uses the same caption; failures and a missing connection use the Error icon,
    /// and completions use Information.
    /// </summary>
    public class ShowDialogService
    {
        public static void UploadSuccessfull()
        {
            MessageBox.Show("Zapisywanie programu PLC w urządzeniu zakończone", 
                "Zapis/Odczyt programu PLC", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void NoConnection()
        {
            MessageBox.Show("Brak połączenia z urządzeniem", "Zapis/Odczyt programu PLC", 
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        public static void UploadFailed()
        {
            MessageBox.Show("Zapisywanie programu PLC w urządzeniu zakończone niepowodzeniem", 
                "Zapis/Odczyt programu PLC", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        public static void DownloadSuccessfull()
        {
            MessageBox.Show("Odczyt programu PLC z urządzenia zakończony",
                "Zapis/Odczyt programu PLC", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void DownloadFailed()
        {
            MessageBox.Show("Odczyt programu PLC z urządzenia zakończony niepowodzeniem",
                "Zapis/Odczyt programu PLC", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Returns true only for Yes, so any other answer counts as a refusal.
        /// </summary>
        public static bool WriteProgramConfirmation()
        {
            var result = MessageBox.Show("Program zostanie zapisany do urządzenia. Kontynuować?", "Zapis/Odczyt programu PLC",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            return result == MessageBoxResult.Yes;
        }
        public static bool ResetProgramConfirmation()
        {
            var result = MessageBox.Show("Program PLC w urządzeniu zostanie skasowany. Kontynuować?", "Zapis/Odczyt programu PLC",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            return result == MessageBoxResult.Yes;
        }
    }
}
