/*
 * Attached properties that let a PasswordBox exchange its content with bindings. Setting Attach to
 * true hooks PasswordChanged, after which each edit copies the box's SecurePassword into the
 * SecurePassword attached property while the private IsUpdating flag is set. Writing the Password
 * attached property pushes the string into the box unless that flag is set. Nothing flows from the
 * SecurePassword attached property back into the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;

namespace IxvoNix.WPF.Views.Utils
{
    public class BoundPasswordBox
    {
        /// <summary>
        /// The default is one SecureString created at registration and shared by every object that
        /// has no value of its own.
        /// </summary>
        public static readonly DependencyProperty SecurePasswordProperty =
            DependencyProperty.RegisterAttached("SecurePassword", typeof(SecureString), typeof(BoundPasswordBox),
                new FrameworkPropertyMetadata(new SecureString(), OnSecurePasswordPropertyChanged));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(BoundPasswordBox),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(BoundPasswordBox),
                new PropertyMetadata(false, Attach));

        /// <summary>
        /// Private flag that is true only around the write in PasswordChanged;
        /// OnPasswordPropertyChanged reads it to skip writing back into the box.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(BoundPasswordBox));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        public static SecureString GetSecurePassword(DependencyObject dp)
        {
            return (SecureString)dp.GetValue(SecurePasswordProperty);
        }

        public static void SetSecurePassword(DependencyObject dp, SecureString value)
        {
            dp.SetValue(SecurePasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        /// <summary>
        /// Expects sender to be a PasswordBox. The handler is removed around the write so that
        /// setting Password does not raise PasswordChanged back into this class, then added again
        /// whether or not Attach was set.
        /// </summary>
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!(bool)GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void OnSecurePasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Anything but a PasswordBox is ignored. The callback runs only when the value changes, so
        /// false to true adds one handler and true to false removes it.
        /// </summary>
        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
            {
                return;
            }

            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        /// <summary>
        /// Runs on each edit; the flag is set before and cleared after the copy, so a Password
        /// change raised in between leaves the box alone.
        /// </summary>
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            SetIsUpdating(passwordBox, true);
            SetSecurePassword(passwordBox, passwordBox.SecurePassword);
            SetIsUpdating(passwordBox, false);
        }
    }
}
