/*
 * Carries two string values, a detail link and a version string.
 */
using System.Runtime.Serialization.Json;
using System.Windows;

namespace StartWin8
{
    public class JsonUpdate
    {
        public string DetailUrl { get; set; }
        public string VersionString { get; set; }
    }
}
