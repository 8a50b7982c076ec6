/*
 * Pairs one system with a point in its upgrade progress. Both values are set at construction and
 * only exposed through getters, so a status object never changes after it is made.
 */
using System.Timers;
using System.Windows;
using System.Windows.Forms;

namespace UpgdWiz
{
    public class UpgradeStatus
    {
        /// <summary>
        /// Covers progress steps, outcomes and form-control commands such as EnableForm and
        /// ClearStatus, all carried in the same status value.
        /// </summary>
        public enum UpgradeState
        {
            CancelGroup,
            Cancelled,
            Checking,
            ClearStatus,
            Contacting,
            DisableForm,
            Downloading,
            EnableForm,
            Erasing,
            Failed,
            InitialCheck,
            InvalidPassword,
            Proceeding,
            Rebooting,
            RollbackAvailable,
            Successful,
            Transferred,
            Transferring,
            Upgrade,
            Upgraded,
            OfflineRequired,
            Waiting,
            MemoryCheck,
            InsufficientMemory,
            BurnFailed,
            BackingUp,
            BackedUp,
            BackupFailed,
            Uploading,
            TransferFailed,
            PreInstallFailed,
            InstallStarted,
            InstallFailed,
            InstallCompleted
        }

        UpgradeState state;
        WISystems pbx;

        public UpgradeState State
        {
            get { return state; }
        }

        public WISystems PBX
        {
            get { return pbx; }
        }

        /// <summary>
        /// Stores both arguments as given; null systems are not rejected.
        /// </summary>
        public UpgradeStatus(WISystems aPbx, UpgradeState aState)
        {
            pbx = aPbx;
            state = aState;
        }
    }
}
