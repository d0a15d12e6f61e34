/*
 * Wraps the Windows DNS client API to flush the resolver cache, either entirely or for one host
 * name. The native return values are discarded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Talrorio.Depot.App
{
    class DnsUtils
    {

        [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
        private static extern UInt32 DnsFlushResolverCache();

        [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCacheEntry_A")]
        public static extern int DnsFlushResolverCacheEntry(string hostName);


        public static void FlushCache()
        {
            DnsFlushResolverCache();
        }

        public static void FlushCache(string hostName)
        {
            DnsFlushResolverCacheEntry(hostName);
        }

    }


}
