using System;

namespace Calratix.Common
{
    /// <summary>
    /// A user of the server: name, password and id
    /// </summary>
    public class SystemCredentials
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public Guid UserId { get; set; }
    }
}
