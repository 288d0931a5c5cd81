/*
 * Routed event arguments that carry a path string in StrPath.
 */
using System.Windows;

namespace ExternalControl
{
    public class JmpListRoutedEventArgs : RoutedEventArgs
    {
        public string StrPath { get; set; }
    }
}
