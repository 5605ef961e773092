using FensaRo.Garrison.Utils;

namespace FensaRo.Utils
{
    /// <summary>
    /// Tells what kind of account a MasterID belongs to: robots take MySqlSerialization's robot
    /// range (100000 to 900000), admins the reserved ids below it (1 to 99999), players the rest.
    /// </summary>
    public static class MasterIDController
    {
        public static bool IsValidRobotID(int mid)
        {
            return MySqlSerialization.IsRobotID(mid);
        }

        public static bool IsValidAdminMasterID(int mid)
        {
            return mid > 0 && mid < MySqlSerialization.RobotIDBegin;
        }
    }
}
