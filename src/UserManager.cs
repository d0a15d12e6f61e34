/*
 * Lists enabled local user accounts and groups through WMI, and changes local group membership
 * through the WinNT directory provider. Administration rights come from three checks: the built-in
 * Administrators role, the Network Configuration Operators role, and a comma-separated adminSIDs
 * app setting. ChangeAdminPermissions keeps that setting in step with the user's service access
 * via Subinacl and with membership of the Network Configuration Operators group. It then saves the
 * configuration file and refreshes the cached section.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Principal;

namespace Talrorio.Depot.App
{
    class UserManager
    {
        public UserManager()
        {
        }

        public List<SystemUser> GetUsers()
        {
            List<SystemUser> users = new List<SystemUser>();
            // The condition keeps only accounts that are not disabled. Any WMI error is printed,
            // and the users read so far are returned.
            SelectQuery query = new SelectQuery("Win32_UserAccount", "Disabled='false'");

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    SystemUser user = new SystemUser(queryObj);
                    users.Add(user);
                }

                searcher.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return users;
        }

        /// <summary>
        /// conditions is a WQL WHERE clause without the keyword, and the empty default returns
        /// every group. Errors are printed, and the groups read so far are returned.
        /// </summary>
        public List<SystemGroup> GetGroups(String conditions="")
        {
            List<SystemGroup> groups = new List<SystemGroup>();
            SelectQuery query = new SelectQuery("Win32_Group", conditions);

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    SystemGroup group = new SystemGroup(queryObj);
                    groups.Add(group);
                }

                searcher.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return groups;
        }

        public bool AddOrRemoveUserToLocalGroup(string userName, string groupName, string action)
        {
            DirectoryEntry localMachineContext = null;

            try
            {
                localMachineContext = new DirectoryEntry(
                    string.Format(CultureInfo.CurrentUICulture, "WinNT://{0}/{1},group", Environment.MachineName, groupName));

                string userPath = string.Format(CultureInfo.CurrentUICulture, "WinNT://{0},user", userName);
                localMachineContext.Invoke(action, userPath);
                localMachineContext.CommitChanges();
                return true;
            }
            catch (Exception)
            {
                // Any exception from binding, invoking or committing yields false without detail,
                // and the finally disposes the entry in every case.
                return false;
            }
            finally
            {
                if (localMachineContext != null)
                {
                    localMachineContext.Dispose();
                }
            }
        }

        public bool AddUserToGroup(string userName, string groupName)
        {
            return AddOrRemoveUserToLocalGroup(userName, groupName, "Add");
        }

        public bool RemoveUserToGroup(string userName, string groupName)
        {
            return AddOrRemoveUserToLocalGroup(userName, groupName, "Remove");
        }

        public bool IsNetworkAdmin(string SID="")
        {
            if (String.IsNullOrEmpty(SID))
            {
                // With no SID given, the SID of the user the process runs as is checked.
                SID = WindowsIdentity.GetCurrent().User.Value;
            }
            System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;
            // The setting is split on commas with no trimming and compared exactly. For example,
            // "A,B" matches SID "B", but "A, B" does not, since that entry is " B". A missing or
            // empty setting means no user matches.
            string[] usersWithAdminPermissions = !string.IsNullOrEmpty(appSettings["adminSIDs"]) ? appSettings["adminSIDs"].Split(',') : null;

            return usersWithAdminPermissions != null && (Array.IndexOf(usersWithAdminPermissions, SID) >= 0);
        }

        public bool IsNetworkAdmin(SystemUser user)
        {
            return IsNetworkAdmin(user.GetSID());
        }

        public bool IsInNetworkConfigurationOperatorRole()
        {
            WindowsPrincipal user = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            System.Security.Principal.SecurityIdentifier networkConfigurationOperatorSID = new SecurityIdentifier(WellKnownSidType.BuiltinNetworkConfigurationOperatorsSid, null);
            
            return user.IsInRole(networkConfigurationOperatorSID);
        }

        public bool IsInAdministratorRole()
        {
            WindowsPrincipal user = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return user.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public bool HasAdministrationPremissions()
        {
            // The checks run in this order and stop at the first one that is true. IsNetworkAdmin
            // is called with its empty default, so it checks the current user.
            return 
                IsInAdministratorRole() ||
                IsNetworkAdmin() ||
                IsInNetworkConfigurationOperatorRole();
        }

        private bool ChangeAdminPermissions(SystemUser user, string action)
        {
            Subinacl subinacl = new Subinacl("DUALServer");
            
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            string settingKey = "adminSIDs";
            bool result = true;
            List<string> adminSIDsList = settings[settingKey] != null && !string.IsNullOrEmpty(settings[settingKey].Value) ? settings[settingKey].Value.Split(',').ToList() : new List<string>();

            string networkConfigurationOperatorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinNetworkConfigurationOperatorsSid, null).Value;
            // The group is found by its well-known SID rather than by name, so its local name,
            // which AddUserToGroup needs, comes from WMI. If the group is not found, nothing is
            // changed and false is returned.
            SystemGroup grpNetworkOperator = GetGroups("").Find(g => g.GetSID().Equals(networkConfigurationOperatorsSid));

            if(grpNetworkOperator == null)
            {
                return false;
            }

            switch (action)
            {
                case "GRANT":
                    // A repeated grant adds the SID a second time; a revoke removes every
                    // occurrence.
                    adminSIDsList.Add(user.GetSID());

                    // The || stops at the first failure, so when subinacl fails, group membership
                    // is not touched. The adminSIDs change above is still saved below even when
                    // result is false.
                    if(!subinacl.Grant(user.GetCaption()) || !AddUserToGroup(user.GetName(), grpNetworkOperator.GetName()))
                    {
                        result = false;
                    }
                    break;
                case "REVOKE":
                // Any action other than "GRANT" is handled as a revoke.
                default:
                    adminSIDsList.RemoveAll(sid => sid == user.GetSID());

                    if(!subinacl.Revoke(user.GetCaption()) || !RemoveUserToGroup(user.GetName(), grpNetworkOperator.GetName()))
                    {
                        result = false;
                    }
                    break;
            }

            if (settings[settingKey] == null)
            {
                settings.Add(settingKey, string.Join(",", adminSIDsList.ToArray()));
            }
            else
            {
                settings[settingKey].Value = string.Join(",", adminSIDsList.ToArray());
            }

            config.Save(ConfigurationSaveMode.Modified);
            // ConfigurationManager.AppSettings caches the section, so without this refresh
            // IsNetworkAdmin would keep reading the old adminSIDs list.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

            return result;
        }

        public bool GrantAdminPermissions(SystemUser user)
        {
            return ChangeAdminPermissions(user, "GRANT");
        }

        public bool RevokeAdminPermissions(SystemUser user)
        {
            return ChangeAdminPermissions(user, "REVOKE");
        }
    }
}
