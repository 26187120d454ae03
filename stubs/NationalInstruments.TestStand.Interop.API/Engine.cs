// Stand-in for the TestStand engine's interop: the engine, its users and user groups (one store in
// memory shared by every EngineClass) and the users file.
namespace NationalInstruments.TestStand.Interop.API
{
    public interface Engine
    {
        UsersFile UsersFile { get; }
        User CurrentUser { get; set; }
        User GetUser(string loginName);
        User GetUserGroup(string groupName);
        User NewUser();
        void TerminateAll();
    }

    public interface User
    {
        string LoginName { get; set; }
        string Password { set; }
        PropertyObject Members { get; }
        PropertyObject Privileges { get; }
        bool ValidatePassword(string password);
        PropertyObject AsPropertyObject();
    }

    public interface UsersFile
    {
        PropertyObject UserList { get; }
        PropertyObject UserGroupList { get; }
        PropertyObjectFile AsPropertyObjectFile();
        void ReloadFromDisk();
    }

    public interface PropertyObjectFile
    {
        void IncChangeCount();
        bool SaveFileIfModified(bool promptToSave);
    }

    public class EngineClass : Engine
    {
        static readonly UsersStore store = new UsersStore();
        static User currentUser;

        public UsersFile UsersFile => store;

        public User CurrentUser
        {
            get => currentUser;
            set => currentUser = value;
        }

        public User GetUser(string loginName) => Find(store.UserList, loginName);
        public User GetUserGroup(string groupName) => Find(store.UserGroupList, groupName);

        /// <summary>A user that is in no list yet, with every privilege false and no members.</summary>
        public User NewUser() => new UserNode();

        public void TerminateAll() => HostExecution.TerminateAll();

        static User Find(PropertyObject list, string name)
        {
            foreach (var element in list.GetPropertyObjectElements("", 0))
            {
                if (element is User user && string.Equals(user.LoginName, name, System.StringComparison.OrdinalIgnoreCase))
                    return user;
            }
            return null;
        }
    }

    /// <summary>A user or a user group (a group is a user named after the group): both a User and its PropertyObject.</summary>
    public class UserNode : PropertyNode, User
    {
        string password = "";

        public UserNode()
        {
            NewSubProperty("Members", PropertyValueTypes.PropValType_String, true, "", 0);
            foreach (var privilege in new[] { "GrantAll", "Operate.GrantAll", "Debug.SinglePass", "Debug.LoopSelectedTests" })
                SetValBoolean("Privileges." + privilege, 0x1, false);
        }

        public string LoginName
        {
            get => Name;
            set => Name = value ?? "";
        }

        public string Password
        {
            set => password = value ?? "";
        }

        public PropertyObject Members => GetPropertyObject("Members");
        public PropertyObject Privileges => GetPropertyObject("Privileges");
        public bool ValidatePassword(string password) => this.password == (password ?? "");
        public PropertyObject AsPropertyObject() => this;
    }

    /// <summary>The users file, kept in memory: saving and reloading keep the state.</summary>
    class UsersStore : UsersFile, PropertyObjectFile
    {
        int changeCount;

        public PropertyObject UserList { get; } = new PropertyNode("UserList", true);
        public PropertyObject UserGroupList { get; } = new PropertyNode("UserGroupList", true);
        public PropertyObjectFile AsPropertyObjectFile() => this;
        public void ReloadFromDisk() { }
        public void IncChangeCount() => changeCount++;

        public bool SaveFileIfModified(bool promptToSave)
        {
            bool modified = changeCount > 0;
            changeCount = 0;
            return modified;
        }
    }
}
