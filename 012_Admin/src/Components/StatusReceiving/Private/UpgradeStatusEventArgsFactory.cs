/*
 * Converts database upgrade status events into event args. It drops any event whose timestamp is
 * not newer than the last accepted one, and any event with an unrecognized mode.
 * lastEventTimestamp persists across calls, so filtering works only while one instance handles the
 * whole stream.
 */
using System;
using Axis.Core.Logging;
using WindowsClientApi.Admin;

namespace Admin.Components.StatusReceiving.Private
{
    internal class UpgradeStatusEventArgsFactory : IEventArgsFactory<DatabaseUpgradeStatusEvent, UpgradeStatusEventArgs>
    {
        /// <summary>
        /// Starts at MinValue so that the first event is accepted unless its own timestamp is
        /// MinValue.
        /// </summary>
        private DateTime lastEventTimestamp = DateTime.MinValue;
        
        public bool TryCreateEventArgs(DatabaseUpgradeStatusEvent statusEvent, out UpgradeStatusEventArgs eventArgs)
        {
            // The timestamp check runs first, so an event with an unknown mode still advances
            // lastEventTimestamp even though it produces no args.
            if (this.UpdateLastEventTime(statusEvent.TimestampUtc))
            {
                return TryCreateEventArgsInternal(statusEvent, out eventArgs);
            }

            eventArgs = null;
            return false;
        }

        /// <summary>
        /// Example: after an event at 10:00:05 is accepted, events at 10:00:05 or 10:00:03 return
        /// false and 10:00:06 returns true and becomes the new mark.
        /// </summary>
        private bool UpdateLastEventTime(DateTime eventTimeStamp)
        {
            if (eventTimeStamp <= this.lastEventTimestamp)
            {
                return false;
            }

            this.lastEventTimestamp = eventTimeStamp;
            return true;
        }

        private static bool TryCreateEventArgsInternal(DatabaseUpgradeStatusEvent statusEvent, out UpgradeStatusEventArgs eventArgs)
        {
            var upgradeStatus = GetUpgradeStatus(statusEvent);
            
            if (upgradeStatus != null)
            {
                eventArgs = new UpgradeStatusEventArgs(upgradeStatus);

                Log.Debug("Created new upgrade status event args with mode '{0}'", upgradeStatus.Mode);

                return true;
            }

            eventArgs = null;
            return false;
        }

        /// <summary>
        /// Maps each known mode to the matching UpgradeStatus factory. The default branch logs and
        /// returns null, which makes TryCreateEventArgsInternal return false.
        /// </summary>
        private static UpgradeStatus GetUpgradeStatus(DatabaseUpgradeStatusEvent statusEvent)
        {
            switch (statusEvent.Mode)
            {
                case DatabaseUpgradeMode.BackupDatabase:
                    return UpgradeStatus.NewBackupStatus(statusEvent.DatabaseName);
                case DatabaseUpgradeMode.Upgrading:
                    return UpgradeStatus.NewUpgradeStatus(statusEvent.DatabaseName, statusEvent.CurrentVersion, statusEvent.TargetVersion, statusEvent.CurrentProgressPercent);
                case DatabaseUpgradeMode.Done:
                    return UpgradeStatus.NewDoneStatus();
                case DatabaseUpgradeMode.DatabaseInitializationFailed:
                    return UpgradeStatus.NewFailedStatus();
                default:
                    Log.Info("Unknown database upgrade mode");
                    break;
            }

            return null;
        }
    }
}
