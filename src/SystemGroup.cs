/*
 * Holds the caption, description, name and SID of a local group as strings. The values are either
 * passed in directly or copied from a Win32_Group WMI object, which is how UserManager.GetGroups
 * fills it.
 */
using System;
using System.Management;

namespace Talrorio.Depot.App
{
    class SystemGroup
    {
        private string Caption;
        private string Name;
        private string Description;
        private string SID;

        public SystemGroup(string Caption = "", string Description = "", string Name = "", string SID = "")
        {
            this.Caption = Caption;
            this.Description = Description;
            this.Name = Name;
            this.SID = SID;
        }

        /// <summary>
        /// Each property is converted with ToString once, here, so later changes to the WMI object
        /// do not show up in this instance.
        /// </summary>
        public SystemGroup(ManagementObject mObject)
        {
            this.Caption = mObject["Caption"].ToString();
            this.Description = mObject["Description"].ToString();
            this.Name = mObject["Name"].ToString();
            this.SID = mObject["SID"].ToString();
        }

        public String GetCaption()
        {
            return this.Caption;
        }

        public String GetName()
        {
            return this.Name;
        }

        public String GetDescription()
        {
            return this.Description;
        }

        public String GetSID()
        {
            return this.SID;
        }
    }
}
