/*
 * A user with a nullable number, an admin flag and a level; the v210 User adds groups and password
 * state.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class User : ConcreteBase
    {
        public int? userNumber { get; set; }

        public bool admin { get; set; }

        public int level { get; set; }
    }
}
