/*
 * Keeps an in-memory list of user credentials backed by an encrypted XML file. The list is loaded
 * lazily on first access and rewritten in full after each successful add, delete or update. Every
 * public member takes the shared lock, loads the list if it is still null, works on it and then
 * calls SaveUserFile, which serializes the whole list and hands it to SecurityHelper for
 * encryption. LoadUserFile and SaveUserFile lock again, which works because C# locks are reentrant
 * for the thread already holding them. User names are the key, and matching uses exact,
 * case-sensitive string equality.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.IO;
using System.Threading;
using Calratix.Common;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace Calratix.Utilities
{
    public static class UserDomain
    {
        /// <summary>
        /// Stays null until first use; after that it is the single master list that every member
        /// reads and changes, always under _locker.
        /// </summary>
        private static List<SystemCredentials> _userList = null;

        static object _locker = new object();

        /// <summary>
        /// Gets the user list, read from the user file on first use
        /// </summary>
        public static ReadOnlyCollection<SystemCredentials> UserList
        {
            get
            {
                lock (_locker)
                {
                    if (_userList == null)
                    {
                        _userList = LoadUserFile();
                    }

                    // Hands out a copy, so callers cannot add or remove entries in the master
                    // list, and later changes don't show in a snapshot already returned.
                    return _userList.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Adds a user to the user list
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool AddUser(SystemCredentials user)
        {
            lock (_locker)
            {
                if (_userList == null)
                    _userList = LoadUserFile();

                // A name already present is rejected, so adding the same name twice returns false
                // and leaves the file untouched.
                if (_userList.Where(x => x.UserName == user.UserName).Count() == 0)
                {
                    _userList.Add(user);

                    SaveUserFile();

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Deletes a user from the list
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool DeleteUser(SystemCredentials user)
        {
            lock (_locker)
            {
                if (_userList == null)
                    _userList = LoadUserFile();

                // If the list holds duplicate names, only the first match is removed.
                SystemCredentials userfound = _userList.Where(x => x.UserName == user.UserName).FirstOrDefault();

                if (userfound != null)
                {
                    _userList.Remove(userfound);

                    SaveUserFile();

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Updates a user in the list
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool UpdateUser(SystemCredentials user)
        {
            lock (_locker)
            {
                if (_userList == null)
                    _userList = LoadUserFile();

                SystemCredentials userfound = _userList.Where(x => x.UserName == user.UserName).FirstOrDefault();

                if (userfound != null)
                {
                    // Removing and then adding moves the updated entry to the end, so the order in
                    // the saved file changes on every update.
                    _userList.Remove(userfound);
                    _userList.Add(user);

                    SaveUserFile();

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Loads the user file
        /// </summary>
        /// <returns></returns>
        private static List<SystemCredentials> LoadUserFile()
        {
            lock (_locker)
            {
                string filename = ConfigurationSettings.GetUserFile();

                // With no file yet, a list holding one default account is written through
                // SaveUserFile, which reads _userList. The field is then reset and the list is
                // read back from the new file below, so the caller gets the parsed copy.
                if (!File.Exists(filename))
                {
                    _userList = new List<SystemCredentials>();
                    _userList.Add(new SystemCredentials { UserName = "root", Password = "password", UserId = Guid.NewGuid() });
                    SaveUserFile();
                    Thread.Sleep(500);
                    _userList = new List<SystemCredentials>();
                }

                try
                {
                    List<SystemCredentials> userlist = new List<SystemCredentials>();

                    string data = SecurityHelper.DecryptFromDisk(filename);

                    XmlDocument document = new XmlDocument();
                    document.LoadXml(data);

                    foreach (XmlNode node in document.DocumentElement.ChildNodes)
                    {
                        // Missing name or password attributes become empty strings.
                        string name = XmlHelper.GetAttribute(node, "name", string.Empty);
                        string pw = XmlHelper.GetAttribute(node, "password", string.Empty);
                        // An entry without a userid gets a new Guid on every load until the list
                        // is saved again.
                        Guid id = XmlHelper.GetAttribute(node, "userid", Guid.NewGuid());

                        userlist.Add(new SystemCredentials { UserName = name, Password = pw, UserId = id });
                    }

                    return userlist;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the user file
        /// </summary>
        private static void SaveUserFile()
        {
            lock (_locker)
            {
                // Before the first load there is nothing to write, so an unloaded list never
                // overwrites the file.
                if (_userList == null)
                    return;

                try
                {
                    string filename = ConfigurationSettings.GetUserFile();

                    XmlDocument document = new XmlDocument();
                    // The document is rebuilt from scratch each time, with one user element per
                    // entry, using the same attribute names LoadUserFile reads.
                    document.LoadXml("<users></users>");

                    foreach (SystemCredentials user in _userList)
                    {
                        XmlNode node = XmlHelper.AddElement(document.DocumentElement, "user");

                        XmlHelper.AddAttribute(node, "name", user.UserName);
                        XmlHelper.AddAttribute(node, "password", user.Password);
                        XmlHelper.AddAttribute(node, "userid", user.UserId);
                    }

                    SecurityHelper.EncryptToDisk(filename, document.OuterXml);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
