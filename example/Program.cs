using System;
using System.IO;
using Calratix.Common;
using Calratix.QueryLog;
using Calratix.Utilities;

namespace Calratix.Example
{
    /// <summary>
    /// Lists, adds, updates and deletes a user, then logs one query into the folder given as the
    /// first argument (the current folder where none is given) and prints that day's log file
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PrintUsers();

            SystemCredentials user = new SystemCredentials { UserName = "example", Password = "first", UserId = Guid.NewGuid() };
            Console.WriteLine("AddUser: " + UserDomain.AddUser(user));
            PrintUsers();

            Console.WriteLine("UpdateUser: " + UserDomain.UpdateUser(new SystemCredentials { UserName = user.UserName, Password = "second", UserId = user.UserId }));
            PrintUsers();

            Console.WriteLine("DeleteUser: " + UserDomain.DeleteUser(user));
            PrintUsers();

            string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            new QueryLogger(folder).Log(new DataQuery { QueryText = "select * from example" }, 15, 1, false);
            Console.Write(File.ReadAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".query.log")));
        }

        /// <summary>
        /// Prints each user's name and password
        /// </summary>
        private static void PrintUsers()
        {
            Console.WriteLine("UserList:");

            foreach (SystemCredentials user in UserDomain.UserList)
            {
                Console.WriteLine("  " + user.UserName + " / " + user.Password);
            }
        }
    }
}
