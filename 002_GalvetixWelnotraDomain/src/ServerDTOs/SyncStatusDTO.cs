/*
 * Read-only record of the server's database sync time and device, which Newtonsoft.Json builds
 * through its marked constructor.
 */
using System;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    /// <summary>
    /// Server DTO that contains Sync status
    /// </summary>
    public class SyncStatusDTO
    {
        /// <summary>
        /// Null when the reply gives no sync time.
        /// </summary>
        public DateTime? dbSyncTime { get; }
        public string dbSyncDevice { get; }

        [JsonConstructor]
        public SyncStatusDTO(DateTime? dbSyncTime, string dbSyncDevice)
        {
            this.dbSyncTime = dbSyncTime;
            this.dbSyncDevice = dbSyncDevice;
        }
    }
}
