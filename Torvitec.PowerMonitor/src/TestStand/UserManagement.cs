/*
 * Manages TestStand users, groups and privileges through the Engine and its UsersFile. Login
 * validates a password and grants Administrator only to a verified member of the admin group.
 * Group membership is read from the group's Members array and compared case-insensitively. The
 * Verify methods check the default groups, users, memberships and privileges, and with
 * addIfMissing they create them. Each one marks the file changed with IncChangeCount, saves only
 * if it was modified and reloads from disk so later lookups see the result.
 */
using NationalInstruments.TestStand.Interop.API;

using Torvitec.Common.Logger;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace TestStand
{
    /// <summary>
    /// Has no members and serves only as the type argument for the log messages in this file.
    /// </summary>
    public class UserManagementCls
    {
        public UserManagementCls()
        {

        }
    }

    public static class UserManagement 
    {
        public enum AccessLevels
        {
            Administrator = 0,
            Operator = 1
        }

        /// <summary>
        /// These names are used both to look groups up and to create them when they are missing.
        /// </summary>
        public const string DefaultAdminGroup = "Administrator";
        public const string DefaultUserGroup  = "Operator";

        /// <summary>
        /// VerifyDefaultUsersAndGroupsExist sets each listed privilege to true on its group when
        /// the privilege exists but is false.
        /// </summary>
        public static List<string> DefaultAdminPrivileges { get; } = new List<string> { "GrantAll" };
        public static List<string> DefaultOperatorPrivileges { get; } = new List<string> { "Operate.GrantAll"
                                                                                        , "Debug.SinglePass"
                                                                                        , "Debug.LoopSelectedTests"
                                                                                        };
        // might be called using LanServer/LanClient with no way of knowing if user authenticated
        // if user doesn't have privileges to access TestStand, then the default privilege group, Operator
        // will be returned
        internal static AccessLevels Login(string username, string password, ref bool loginSuccessful)
        {
            AccessLevels accessLevel = AccessLevels.Operator;
            Engine engine = new EngineClass();
            // An empty username or an unknown user leaves user null, so Operator is returned and
            // loginSuccessful keeps the caller's value.
            User user = null;
            if(!string.IsNullOrEmpty(username) )
                user = engine.GetUser(username);

            if(user != null)
            {
                bool rc = user.ValidatePassword( password );
                if( rc == true )
                    loginSuccessful = true;
                else
                    loginSuccessful= false;

                // Membership is checked even with a wrong password, but the condition still
                // requires rc. An admin-group member with a bad password therefore gets Operator
                // and loginSuccessful false.
                bool isInAdminGroup = UserIsInAdminGroup( user.LoginName );
                if(isInAdminGroup & rc == true)
                {
                    accessLevel = AccessLevels.Administrator;                    
                }               
            }

            user = null;
            engine = null;
            
            return accessLevel;
        }

        internal static bool UserIsInAdminGroup( string userName )
        {
            return UserIsInGroup( DefaultAdminGroup, userName );
        }
        internal static bool UserIsInGroup( string groupName, string userName )
        {
            bool inGroup = false;
            Engine engine = new EngineClass();
            // GetUser runs outside the try, so its exceptions reach the caller instead of being
            // logged.
            User user = engine.GetUser( userName );
            try
            {
                // A missing group makes the null-conditional yield null, and Members that are not
                // a string[] also give null. Either case, or an unknown user, returns false;
                // otherwise names match case-insensitively, so "Admin" equals "admin".
                string[] userNames = engine.GetUserGroup( groupName )?.Members.GetValVariant( "" , 0) as string[];

                if(userNames != null && user != null)
                    inGroup = userNames.Any(n => n.ToLower().Equals(user.LoginName.ToLower()));          

            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error($"{MethodBase.GetCurrentMethod().Name}: Error determining if current user is in group {groupName}. {ex}" );
            }

            user = null;
            engine = null;
           
            return inGroup;
        }

        internal static List<string> GetGroupList(UsersFile usersFile)
        {
            List<string> groupNames = new List<string>();
            try
            {
                // On an exception the names collected so far are returned, so the list can be
                // partial.
                int count = usersFile.UserGroupList.GetNumElements();
                for(int i = 0; i < count; ++i )
                {
                    string name = usersFile.UserGroupList.GetPropertyObjectByOffset(i, 0).Name;
                    groupNames.Add(name);
                }
            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error getting group list from Users.ini. {ex}" );
            }
            return groupNames;
        }

        internal static List<string> GetGroupListOfUser(Engine engine)
        {
            List<string> groupNames = new List<string>();
            try
            {
                var names = GetGroupList(engine.UsersFile);
                foreach(string name in names)
                {
                    // Each check creates its own Engine and re-reads the group's members for this
                    // engine's current user.
                    if(UserIsInGroup( name, engine.CurrentUser.LoginName ) == true)
                    {
                        groupNames.Add(name);
                    }
                }
            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error getting group list of user \"{engine.CurrentUser}\". {ex}" );
            }

            return groupNames;
        }

        internal static bool VerifyDefaultUsersAndGroupsExist(Engine engine, out bool added, bool addIfMissing = false)
        {
            bool userExists = false;
            // added starts true and is ANDed with each step, so it ends true only if all four
            // verifications created something; an Operator group that already existed makes it
            // false. userExists requires every group, privilege and user check to succeed.
            added = true;

            try
            {
                userExists = VerifyGroupExists(engine.UsersFile, DefaultUserGroup, out bool wasAdded, addIfMissing);
                added = added & wasAdded;
                // The group is fetched after VerifyGroupExists, which saves and reloads a newly
                // created group, so GetUserGroup can find it.
                userExists &= VerifyPrivileges(engine.UsersFile, engine.GetUserGroup(DefaultUserGroup), DefaultOperatorPrivileges, true);
                userExists &= VerifyUserExists(engine.UsersFile, "user", "", DefaultUserGroup, out wasAdded, addIfMissing);
                added = added & wasAdded;

                userExists &= VerifyGroupExists(engine.UsersFile, DefaultAdminGroup, out wasAdded, addIfMissing);
                added = added & wasAdded;
                userExists &= VerifyPrivileges(engine.UsersFile, engine.GetUserGroup(DefaultAdminGroup), DefaultAdminPrivileges, true);
                userExists &= VerifyUserExists(engine.UsersFile, "administrator", "<admin-password>", DefaultAdminGroup, out wasAdded, addIfMissing);
                added = added & wasAdded;
            }
            catch(Exception ex)
            {
                // On an exception the remaining steps are skipped and the results gathered so far
                // are returned.
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error verifying default user and/or groups. {ex}" );
            }
            return userExists;

        }

        internal static bool VerifyUserExists(UsersFile usersFile, string userLoginName, string userPassword, string groupName, out bool added, bool addIfMissing = false)
        {
            bool userExists = false;
            added = false;
            bool promptToSave = false;
            bool groupModified = false;
            PropertyObject[] pObjects = null;

            try
            {
                // wild card returns true for ANY user (used in SetPassword user list)
                if( userLoginName.Equals("*"))
                {
                    // In this branch groupName names a group. The result is true when that group
                    // exists and has at least one member, and nothing is changed or saved.
                    pObjects = usersFile.UserGroupList.GetPropertyObjectElements("", 0);

                    User user = null;
                    if(pObjects.Any( n => ( n as User ).LoginName.ToLower().Equals( groupName.ToLower() ) ))
                        user = pObjects.First(n => (n as User).LoginName.ToLower().Equals(groupName.ToLower())) as User;

                    string[] members = new string[0];
                    if(user != null)
                        members = user.Members.GetValVariant("", 0) as string[];

                    if(members.Length > 0)
                        userExists = true;

                    user = null;
                    members = null;
                    pObjects = null;
                    return userExists;
                }

                pObjects = usersFile.UserList.GetPropertyObjectElements( "", 0 );
                // Matches the login name case-insensitively against every entry in UserList.
                userExists = pObjects.Any(n => (n as User).LoginName.ToLower().Equals(userLoginName.ToLower()));

                if( !userExists && addIfMissing)
                {
                    // The new user is inserted at offset 0, and IncChangeCount marks the file
                    // modified so SaveFileIfModified below writes it.
                    var engine = new EngineClass();
                    var user = engine.NewUser();
                    user.LoginName = userLoginName;
                    user.Password = userPassword;
                    usersFile.UserList.SetPropertyObjectByOffset( 0, (int)PropertyOptions.PropOption_InsertIfMissing, user.AsPropertyObject() );
                    usersFile.AsPropertyObjectFile().IncChangeCount();
                    added = true;
                    userExists = true;
                }               

                // if user exists and group is passed, make sure user is also a member of that group
                if(!string.IsNullOrEmpty(groupName))
                {
                    // When addIfMissing is false membership is not checked, so true here only
                    // means that the user and the group both exist.
                    userExists &= VerifyGroupExists( usersFile, groupName, out groupModified, addIfMissing );
                    if(userExists && addIfMissing)
                        AddUserToGroup( usersFile, userLoginName, groupName, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_CaseInsensitiveLookup) );
                }

                usersFile.AsPropertyObjectFile().SaveFileIfModified( promptToSave );
                // Reloading after the save keeps the in-memory file in step with disk for the next
                // lookup.
                usersFile.ReloadFromDisk();
            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error verifying user and/or group. user = {userLoginName} group = {groupName}. {ex}" );
            }

            // Reports true when either the user or the group was created; a membership added by
            // AddUserToGroup does not count.
            added = added | groupModified;
            pObjects = null;

            return userExists;
        }

        internal static bool AddUserToGroup(UsersFile usersFile, string loginName, string groupName, int propertyOptions )
        {
            bool recordAdded = false;
            try
            {
                var pObjects = usersFile.UserGroupList.GetPropertyObjectElements( "", 0 );


                User groupUser = null;
                // The group entry is found by case-insensitive LoginName. If it is missing,
                // members stays empty and writing to groupUser.Members throws, which is logged and
                // returns false.
                if(pObjects.Any( n => ( n as User ).LoginName.ToLower().Equals( groupName.ToLower() ) ))
                    groupUser = pObjects.First( n => ( n as User ).LoginName.ToLower().Equals( groupName.ToLower() ) ) as User;

                string[] members = new string[0];
                if(groupUser != null)
                    members = groupUser.Members.GetValVariant("", 0) as string[];

                string found = string.Empty;
                // An existing member, compared case-insensitively, means nothing is written.
                if(members.Any(n => n.ToLower().Equals(loginName.ToLower())))
                    found = members.First(n => n.ToLower().Equals(loginName.ToLower()));

                if(string.IsNullOrEmpty(found))
                {
                    // Writes loginName at offset 0 using the caller's options, which
                    // VerifyUserExists passes as InsertIfMissing with case-insensitive lookup.
                    groupUser.Members.SetValStringByOffset( 0, propertyOptions, loginName );
                    usersFile.AsPropertyObjectFile().IncChangeCount();
                    recordAdded = true;
                }

                pObjects = null;
                groupUser = null;
            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error adding user to group. user = {loginName} group = {groupName}. {ex}" );
            }

            // Save and reload sit outside the try, so they run even after a logged error.
            usersFile.AsPropertyObjectFile().SaveFileIfModified( false );
            usersFile.ReloadFromDisk();

            return recordAdded;
        }

        internal static bool VerifyGroupExists(UsersFile usersFile, string groupName, out bool added, bool addIfMissing = false)
        {
            bool groupExists = false;
            added = false;
            bool promptToSave = false;

            try
            {
                var pObjects = usersFile.UserGroupList.GetPropertyObjectElements( "", 0 );                

                groupExists = pObjects.Any(n => (n as User).LoginName.ToLower().Equals(groupName.ToLower()));
                if(!groupExists && addIfMissing )
                {
                    var engine = new EngineClass();
                    // A group is created as a new User whose LoginName is the group name. The file
                    // is saved and reloaded at once so callers can look the group up by name.
                    var group = engine.NewUser();
                    group.LoginName = groupName;                    
                    usersFile.UserGroupList.SetPropertyObjectByOffset( 0, (int)PropertyOptions.PropOption_InsertIfMissing, group.AsPropertyObject() );
                    usersFile.AsPropertyObjectFile().IncChangeCount();

                    usersFile.AsPropertyObjectFile().SaveFileIfModified( promptToSave );
                    usersFile.ReloadFromDisk();

                    groupExists = true;
                    added = true;

                    group = null;
                }
            }
            catch(Exception ex)
            {
                Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error verifying group exists. group = {groupName}. {ex}" );
            }


            return groupExists;
        }

        internal static bool VerifyPrivileges(UsersFile usersFile, User user, List<string> privilegesList, bool setIfMismatchFound = false )
        {
            bool promptToSave = false;
            bool hasPrivileges = true;

            foreach(string privilege in privilegesList)
            {
                try
                {
                    // A privilege that exists but is false is switched to true only when
                    // setIfMismatchFound is set; absent privileges are left as they are.
                    if( user.Privileges.Exists(privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup) &&
                        user.Privileges.GetValBoolean(privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup) == false && setIfMismatchFound == true)
                    {
                        user.Privileges.SetValBoolean( privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup, true );
                        usersFile.AsPropertyObjectFile().IncChangeCount();
                    }
                }
                catch(Exception ex)
                {
                    Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error verifying user privileges. user = {user.LoginName} privilege = {privilege}. {ex}" );
                    // After an error the privilege is skipped without lowering the result.
                    continue;
                }

                // This read is outside the try, so an exception here leaves the method before the
                // save. Without setting, one true and one false privilege return false.
                hasPrivileges &= user.Privileges.GetValBoolean(privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup );
            }

            usersFile.AsPropertyObjectFile().SaveFileIfModified( promptToSave );
            usersFile.ReloadFromDisk();

            return hasPrivileges;
        }

        internal static void SetPrivileges(UsersFile usersFile, User user, List<string> privilegesList)
        {
            foreach(string privilege in privilegesList)
            {
                try
                {
                    // Only privileges already present are set, and names not in Privileges are
                    // ignored.
                    if(user.Privileges.Exists( privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup ))
                    {
                        user.Privileges.SetValBoolean( privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup, true );
                        usersFile.AsPropertyObjectFile().IncChangeCount();
                    }
                }
                catch(Exception ex)
                {
                    Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error setting user privileges. user = {user.LoginName} privilege = {privilege}. {ex}" );
                }
            }
            
            usersFile.AsPropertyObjectFile().SaveFileIfModified( false );
            // Changes are saved without a prompt and the file is reloaded even if every privilege
            // failed.
            usersFile.ReloadFromDisk();           
        }

        internal static void ClearPrivileges( UsersFile usersFile, User user, List<string> privilegesList )
        {
            foreach(string privilege in privilegesList)
            {
                try
                {
                    // Works like SetPrivileges but sets existing privileges to false, logging each
                    // failure and continuing the loop.
                    if(user.Privileges.Exists( privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup ))
                    {
                        user.Privileges.SetValBoolean( privilege, (int)PropertyOptions.PropOption_CaseInsensitiveLookup, false );
                        usersFile.AsPropertyObjectFile().IncChangeCount();
                    }
                }
                catch(Exception ex)
                {
                    Log<UserManagementCls>.Error( $"{MethodBase.GetCurrentMethod().Name}: Error setting user privilege. user = {user.LoginName} privilege = {privilege}. {ex}" );
                }
            }
            
            usersFile.AsPropertyObjectFile().SaveFileIfModified( false );
            usersFile.ReloadFromDisk();
            
        }
    }

}
