/*
 * Network printer block with no named fields; CreateDefault returns a fresh empty instance.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v230.Concretes
{
    public class NetworkPrinterParam : ConcreteBase
    {
        public static NetworkPrinterParam CreateDefault()
        {
            return new NetworkPrinterParam();
        }
    }
}
