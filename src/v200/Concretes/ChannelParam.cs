/*
 * Channel block with no named fields; all its JSON rides in extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class ChannelParam : ConcreteBase
    {
    }
}
