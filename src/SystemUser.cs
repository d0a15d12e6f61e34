/*
 * Holds a user account's name, full name, group, caption and SID as readonly strings. They are
 * passed in directly or copied from a Win32_UserAccount object returned by UserManager.GetUsers.
 * UserManager uses the caption for subinacl, the name for group membership and the SID for the
 * adminSIDs list.
 */
using System;
using System.Management;

namespace Talrorio.Depot.App
{
    class SystemUser
    {
        private readonly string Name;
        private readonly string FullName;
        private readonly string Group;
        private readonly string Caption;
        private readonly string SID;

        public SystemUser(string Name="", string FullName="", string Group="", string Caption="", String SID="")
        {
            this.Name = Name;
            this.FullName = FullName;
            this.Group = Group;
            this.Caption = Caption;
            this.SID = SID;
        }

        public SystemUser(ManagementObject mObject)
        {
            this.Name = mObject["Name"].ToString();
            this.FullName = mObject["FullName"].ToString();
            // The account object supplies no group here, so Group is always empty for users built
            // from WMI; only the other constructor sets it.
            this.Group = "";
            this.Caption = mObject["Caption"].ToString();
            this.SID = mObject["SID"].ToString();
        }

        public String GetName()
        {
            return this.Name;
        }

        public String GetFullName()
        {
            return this.FullName;
        }

        public String GetGroup()
        {
            return this.Group;
        }

        public String GetCaption()
        {
            return this.Caption;
        }

        public String GetSID()
        {
            return this.SID;
        }
    }
}
