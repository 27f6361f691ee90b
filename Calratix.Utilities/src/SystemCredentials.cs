using System;

namespace Calratix.Common
{
    /// <summary>
    /// A user of the server: name, password and id
    /// </summary>
    public class SystemCredentials
    {
        /// <summary>
        /// The user's name, unique in the user list
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The user's password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The user's id
        /// </summary>
        public Guid UserId { get; set; }
    }
}
