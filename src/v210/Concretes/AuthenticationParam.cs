/*
 * Login lock rules: a retry count and a lock duration, so 300 means five minutes.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class AuthenticationParam : ConcreteBase
    {
        public int loginRetry { get; set; }

        /// <summary>
        /// In seconds.
        /// </summary>
        public int accountLockDuration { get; set; }
    }
}
