using System;
using System.IO;

namespace Calratix.Utilities
{
    /// <summary>
    /// Settings of the server's parts
    /// </summary>
    public static class ConfigurationSettings
    {
        /// <summary>
        /// Gets the path of the user file, in the application's base directory
        /// </summary>
        /// <returns></returns>
        public static string GetUserFile()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.dat");
        }
    }
}
