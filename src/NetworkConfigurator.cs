/*
 * Changes and restores the IP, gateway and DNS settings of a network adapter through WMI, finding
 * the adapter by its Description text. Before SetIP or SetNameservers apply new values, they copy
 * the adapter's current settings into the persisted application settings and set
 * IPConfigurationChanged. RestorePrevIp reads those values back, applies them, then empties them
 * and clears the flag. Because the flag is persisted, a configurator created while the flag is
 * still set restores the adapter at once. RestartNetworkAdapter works on Win32_NetworkAdapter
 * instead, and only disables and re-enables matching adapters.
 */
using Talrorio.Depot.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Management;

namespace Talrorio.Depot.App
{
    class NetworkConfigurator
    {
        /// <summary>
        /// If the saved flag is still set, a change made through SetIP or SetNameservers has not
        /// yet been undone by RestorePrevIp, so creating the configurator undoes it first.
        /// </summary>
        public NetworkConfigurator()
        {
            if (Properties.Settings.Default.IPConfigurationChanged)
            {
                RestorePrevIp();
            }
        }

        /// <summary>
        /// Each Win32_NetworkAdapter whose Description equals the given text is cycled. It is
        /// disabled only when NetEnabled is true and then always enabled, so an adapter that was
        /// already disabled simply gets enabled. Every matching adapter is handled, not just the
        /// first.
        /// </summary>
        public void RestartNetworkAdapter(string description)
        {
            using (var networkConfigClass = new ManagementClass("Win32_NetworkAdapter"))
            {
                using (var instances = networkConfigClass.GetInstances())
                {
                    foreach (var mObject in from managementObject in instances.Cast<ManagementObject>()
                                            where managementObject["Description"].Equals(description)
                                            select managementObject)
                    {
                        // Disable Adapter
                        if ((bool)mObject["NetEnabled"])
                        {
                            mObject.InvokeMethod("Disable", null);
                        }
                        // Enable Adapter
                        mObject.InvokeMethod("Enable", null);
                    }
                }
            }
        }

        public void SetIP(string description, string ipAddress, string subnetMask, string gateway)
        {
            using (var networkConfigClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (var instances = networkConfigClass.GetInstances())
                {
                    //Get list of network adapter, enable ip and adapter with given description
                    foreach (var mObject in from managementObject in instances.Cast<ManagementObject>()
                                            where (bool)managementObject["IPEnabled"] && managementObject["Description"].Equals(description)
                                            select managementObject)
                    {
                        // The original settings are saved only once until RestorePrevIp, so a second
                        // SetIP does not save its own temporary ones; a SetNameservers before saves
                        // the adapter and its DHCP state, but no static address.
                        bool originalSaved = Properties.Settings.Default.NICDescription.Equals(description)
                            && (Properties.Settings.Default.DHCPEnabled || Properties.Settings.Default.IPAddress != "");
                        // The if controls the whole try/catch that follows. When the original is
                        // already saved, neither the settings nor the flag are touched, and only
                        // the new values below are applied.
                        if (!originalSaved)
                        try
                        {
                            // write current ip settings in app settings
                            Properties.Settings.Default.DHCPEnabled = (bool)mObject["DHCPEnabled"];
                            Properties.Settings.Default.NICDescription = description;

                            // DHCPEnabled is stored first because address, mask and gateway are
                            // recorded only for a static configuration. For a DHCP adapter they
                            // are saved as empty strings, since RestorePrevIp then just calls
                            // EnableDHCP.
                            if (!Properties.Settings.Default.DHCPEnabled && mObject["IPAddress"] != null)
                            {
                                String[] ipAddresses = (String[])mObject["IPAddress"];
                                Properties.Settings.Default.IPAddress = string.Join(",",ipAddresses);
                            } else
                            {
                                Properties.Settings.Default.IPAddress = "";
                            }

                            if (!Properties.Settings.Default.DHCPEnabled && mObject["IPSubnet"] != null)
                            {
                                String[] subnets = (String[]) mObject["IPSubnet"];
                                Properties.Settings.Default.IPSubnet = string.Join(",", subnets);
                            } else
                            {
                                Properties.Settings.Default.IPSubnet = "";
                            }

                            if (!Properties.Settings.Default.DHCPEnabled && mObject["DefaultIPGateway"] != null)
                            {
                                String[] gateways = (String[]) mObject["DefaultIPGateway"];
                                Properties.Settings.Default.DefaultIPGateway = string.Join(",", gateways);
                            } else
                            {
                                Properties.Settings.Default.DefaultIPGateway = "";
                            }

                            // The flag is set along with the values and saved once, so the values
                            // persist and a later configurator's constructor can restore them.
                            Properties.Settings.Default.IPConfigurationChanged = true;
                            Talrorio.Depot.Properties.Settings.Default.Save();
                        }
                        catch (ConfigurationErrorsException)
                        {
                            // A failed save is only reported on the console; the new address
                            // settings below are still applied.
                            Console.WriteLine("Error writing app settings");
                        }

                        using (var newIP = mObject.GetMethodParameters("EnableStatic"))
                        {
                            //Set IP and subnet
                            if (!string.IsNullOrEmpty(ipAddress) || !string.IsNullOrEmpty(subnetMask))
                            {
                                if (!string.IsNullOrEmpty(ipAddress))
                                {
                                    newIP["IPAddress"] = new string[] { ipAddress };
                                }

                                if (!string.IsNullOrEmpty(subnetMask))
                                {
                                    newIP["SubnetMask"] = new string[] { subnetMask };
                                }

                                mObject.InvokeMethod("EnableStatic", newIP, null);
                            }

                            if (!string.IsNullOrEmpty(gateway))
                            {
                                using (var newGateway = mObject.GetMethodParameters("SetGateways"))
                                {
                                    newGateway["DefaultIPGateway"] = new string[] { gateway };
                                    // There is one gateway, so the cost metric array holds a
                                    // single value of 1.
                                    newGateway["GatewayCostMetric"] = new int[] { 1 };
                                    mObject.InvokeMethod("SetGateways", newGateway, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SetNameservers(string description, string dnsServers)
        {
            using (var networkConfigClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (var instances = networkConfigClass.GetInstances())
                {
                    //Get list of network adapter, if ip is enabled and adapter ist set to given description
                    foreach (var objMO in from managementObject in instances.Cast<ManagementObject>()
                                          where (bool)managementObject["IPEnabled"] && managementObject["Description"].Equals(description)
                                          select managementObject)
                    {
                        // DNSServerSearchOrder is saved here; without a SetIP before, the adapter and
                        // its DHCP state are saved too, so RestorePrevIp finds it.
                        try
                        {
                            // Adapter and DHCP state are recorded only while no adapter is saved;
                            // once SetIP or an earlier call has stored one, it is kept. The DNS
                            // list below, however, is overwritten on every call, so a second call
                            // saves the servers that the first call set.
                            if (Properties.Settings.Default.NICDescription.Equals(""))
                            {
                                Properties.Settings.Default.DHCPEnabled = (bool)objMO["DHCPEnabled"];
                                Properties.Settings.Default.NICDescription = description;
                            }

                            //Save current Domain Name Server settings
                            if (objMO["DNSServerSearchOrder"] != null)
                            {
                                String[] dns = (String[])objMO["DNSServerSearchOrder"];
                                Properties.Settings.Default.DNSServerSearchOrder = string.Join(",", dns);
                            }
                            else
                            {
                                Properties.Settings.Default.DNSServerSearchOrder = "";
                            }

                            Properties.Settings.Default.IPConfigurationChanged = true;
                            Talrorio.Depot.Properties.Settings.Default.Save();
                        }
                        catch (ConfigurationErrorsException)
                        {
                            // A failed save is only written to the console; the new DNS servers
                            // are still applied below.
                            Console.WriteLine("Error writing app settings");
                        }

                        using (var newDns = objMO.GetMethodParameters("SetDNSServerSearchOrder"))
                        {
                            // Set new Domain Name Server
                            newDns["DNSServerSearchOrder"] = dnsServers.Split(',');
                            objMO.InvokeMethod("SetDNSServerSearchOrder", newDns, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the adapter configuration whose Description equals the saved NICDescription and
        /// reapplies what SetIP and SetNameservers recorded. That means EnableDHCP if the saved
        /// state was DHCP, otherwise the saved static addresses, masks and gateways, and the DNS
        /// list in both cases. Afterwards the saved values are reset whether or not an adapter
        /// matched.
        /// </summary>
        public void RestorePrevIp()
        {
            using (var networkConfigClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (var instances = networkConfigClass.GetInstances())
                {
                    //Get list of network adapter and adapter which was changed before
                    foreach (var mObject in from managementObject in instances.Cast<ManagementObject>()
                                            where managementObject["Description"].Equals(Properties.Settings.Default.NICDescription)
                                            select managementObject)
                    {
                        //DHCP must to be enabled again
                        if (Properties.Settings.Default.DHCPEnabled)
                        {
                            // EnableDHCP takes no parameters, so the saved addresses, masks and
                            // gateways are not used on this path.
                            mObject.InvokeMethod("EnableDHCP", null, null);
                        } else
                        {
                            //Restore IP and subnet
                            using (var newIP = mObject.GetMethodParameters("EnableStatic")) {
                                String[] ipAddresses = Properties.Settings.Default.IPAddress.Equals("") ? null : Properties.Settings.Default.IPAddress.Split(',');
                                String[] subnets = Properties.Settings.Default.IPSubnet.Equals("") ? null : Properties.Settings.Default.IPSubnet.Split(',');
                                // EnableStatic is called when either list is present; a missing
                                // list is simply not set in the parameters.
                                if ((ipAddresses != null && ipAddresses.Length > 0) || (subnets != null && subnets.Length > 0))
                                {
                                    if (ipAddresses != null && ipAddresses.Length > 0)
                                    {
                                        newIP["IPAddress"] = ipAddresses;
                                    }

                                    if (subnets != null && subnets.Length > 0)
                                    {
                                        newIP["SubnetMask"] = subnets;
                                    }
                                    
                                    mObject.InvokeMethod("EnableStatic", newIP, null);
                                }

                                //Restore gateway
                                String[] gateways = Properties.Settings.Default.DefaultIPGateway.Equals("") ? null : Properties.Settings.Default.DefaultIPGateway.Split(',');
                                if (gateways != null && gateways.Length > 0)
                                {
                                    using (var newGateway = mObject.GetMethodParameters("SetGateways"))
                                    {
                                        newGateway["DefaultIPGateway"] = gateways;
                                        // One cost metric for each restored gateway; the two
                                        // arrays are paired by index.
                                        newGateway["GatewayCostMetric"] = gateways.Select(g => 1).ToArray();
                                        mObject.InvokeMethod("SetGateways", newGateway, null);
                                    }
                                }
                            }
                        }

                        // DNS is restored for both DHCP and static adapters. An empty saved list
                        // is passed as null rather than as a one-element array containing an empty
                        // string.
                        using (var newDns = mObject.GetMethodParameters("SetDNSServerSearchOrder"))
                        {
                            String[] dns = Properties.Settings.Default.DNSServerSearchOrder.Equals("") ? null : Properties.Settings.Default.DNSServerSearchOrder.Split(',');
                            newDns["DNSServerSearchOrder"] = dns;
                            mObject.InvokeMethod("SetDNSServerSearchOrder", newDns, null);
                        }
                    }
                }
            }

            // The saved values go back to their defaults, with DHCPEnabled true and everything
            // else empty, and the flag is cleared. As a result, a later SetIP saves the adapter's
            // settings afresh, and the constructor does not restore again.
            try
            {
                Talrorio.Depot.Properties.Settings.Default.DHCPEnabled = true;
                Properties.Settings.Default.NICDescription = "";
                Properties.Settings.Default.IPAddress = "";
                Properties.Settings.Default.IPSubnet = "";
                Properties.Settings.Default.DefaultIPGateway = "";
                Properties.Settings.Default.DNSServerSearchOrder = "";
                Properties.Settings.Default.IPConfigurationChanged = false;
                Talrorio.Depot.Properties.Settings.Default.Save();
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }

        }

        /// <summary>
        /// Lists the Description of every IP-enabled adapter configuration in the order WMI
        /// enumerates them. These are the strings that SetIP and SetNameservers compare against.
        /// </summary>
        public String[] GetInterfaces()
        {
            List<String> interfaces = new List<string>();

            //Get list of network adapter, if ip is enabled
            using (var networkConfigClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (var instances = networkConfigClass.GetInstances())
                {
                    foreach (var managementObject in from managementObject in instances.Cast<ManagementObject>()
                                                     where (bool)managementObject["IPEnabled"]
                                                     select managementObject)
                    {
                        interfaces.Add((String)managementObject["Description"]);
                    }
                }
            }

            return interfaces.ToArray();
        }
    }
}
