/*
 * Extends the v200 user with userGroup ints and a passwordInvalid block.
 */
using System.Collections.ObjectModel;

namespace ApexZDriver.v210.Concretes
{
    public class User : ApexZDriver.v200.Concretes.User
    {
        public ObservableCollection<int> userGroup { get; set; }

        public PasswordInvalid passwordInvalid { get; set; }
    }
}
