/*
 * Holds one account record as a mutable property bag in which every setter stores its value
 * unchanged, with no validation, conversion or change notification.
 */
namespace Miredor.SoftWare.QH360.MyControl.Account
{
    public class RegValue
    {
        public string Name { get; set; }
        /// <summary>
        /// Stays 0 until ID is assigned, so 0 cannot be told apart from an unset record.
        /// </summary>
        private long id;
        public long ID
        {
            get { return this.id; }
            set
            {
                this.id = value;
            }
        }
        private string agentUuid;
        public string AgentUuid
        {
            get { return agentUuid; }
            set
            {
                agentUuid = value;
            }
        }

        private int userType;
        public int UserType
        {
            get { return userType; }
            set
            {
                userType = value;
            }
        }
        private bool agentUsers;
        public bool AgentUser
        {
            get { return agentUsers; }
            set
            {
                agentUsers = value;
            }
        }
        /// <summary>
        /// Kept as raw text, never parsed here, so its format is whatever the caller assigned.
        /// </summary>
        private string loginDate;
        public string LoginDate
        {
            get { return loginDate; }
            set
            {
                loginDate = value;
            }
        }
    }
}
