/*
 * Tests UserDomain's user list and its encrypted user file, which all tests share on disk. Each
 * change test drops the cached list after writing, so later calls depend on what reached the file.
 * Each test uses its own names, so the order the tests run in doesn't matter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Calratix.Common;
using Calratix.Utilities;
using Xunit;

namespace Calratix.Tests
{
    /// <summary>
    /// UserDomain reads its file once per process, so its tests share this class, which removes the
    /// user file before the first read; ForgetList drops the list read, as a fresh process has none
    /// </summary>
    public class UserDomainTests
    {
        /// <summary>
        /// Runs once, before any test touches UserDomain, so the first read finds no user file.
        /// </summary>
        static UserDomainTests()
        {
            File.Delete(ConfigurationSettings.GetUserFile());
        }

        private static SystemCredentials User(string name, string password)
        {
            return new SystemCredentials { UserName = name, Password = password, UserId = Guid.NewGuid() };
        }

        private static void ForgetList()
        {
            // Setting the private static list to null leaves UserDomain as a fresh process would
            // find it, with nothing read yet.
            typeof(UserDomain).GetField("_userList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void FirstReadListsRoot()
        {
            Assert.Contains(UserDomain.UserList, x => x.UserName == "root" && x.Password == "password");
        }

        [Fact]
        public void AddUserAddsOnlyNewNames()
        {
            SystemCredentials user = User("added", "pw");

            Assert.DoesNotContain(user, UserDomain.UserList);
            ForgetList();
            Assert.True(UserDomain.AddUser(user));
            // Names decide identity, so a second user with a taken name is refused even with a
            // different password.
            Assert.False(UserDomain.AddUser(User("added", "other")));
            Assert.Contains(user, UserDomain.UserList);
        }

        [Fact]
        public void UpdateUserReplacesKnownNamesOnly()
        {
            Assert.DoesNotContain(UserDomain.UserList, x => x.UserName == "updated");
            Assert.True(UserDomain.AddUser(User("updated", "old")));
            ForgetList();

            // This succeeds only because AddUser wrote the user to the file, since the list was
            // dropped right after.
            Assert.True(UserDomain.UpdateUser(User("updated", "new")));
            Assert.Equal("new", UserDomain.UserList.Single(x => x.UserName == "updated").Password);
            Assert.False(UserDomain.UpdateUser(User("unknown", "new")));
        }

        [Fact]
        public void DeleteUserRemovesKnownNamesOnly()
        {
            Assert.DoesNotContain(UserDomain.UserList, x => x.UserName == "deleted");
            Assert.True(UserDomain.AddUser(User("deleted", "pw")));
            ForgetList();

            // Deletion matches on name alone, so a different password still removes the user, and
            // a second delete finds nothing.
            Assert.True(UserDomain.DeleteUser(User("deleted", "other")));
            Assert.DoesNotContain(UserDomain.UserList, x => x.UserName == "deleted");
            Assert.False(UserDomain.DeleteUser(User("deleted", "pw")));
        }

        [Fact]
        public void UserFileIsEncrypted()
        {
            Assert.NotEmpty(UserDomain.UserList);
            Assert.True(UserDomain.AddUser(User("hiddenname", "hiddenpassword")));
            string filename = ConfigurationSettings.GetUserFile();

            // The raw file must not show the name in plain text, yet decrypting it yields a user
            // element with both attributes.
            Assert.DoesNotContain("hiddenname", File.ReadAllText(filename));
            Assert.Contains("<user name=\"hiddenname\" password=\"hiddenpassword\"", SecurityHelper.DecryptFromDisk(filename));
        }
    }
}
