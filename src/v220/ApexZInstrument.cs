/*
 * Instrument class for the v220 line, shaped like the v210 one: GetConfig reads "config" through
 * the base Read into this line's InstrumentConfig.
 */
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v220.Concretes;

namespace ApexZDriver.v220
{
    public class ApexZInstrument : ApexZInstrumentBase, IApexZInstrumentWithStandardConcretes
    {
        public ApexZInstrument(IApexZCommunication communication, AutoDiscoverResponse instrumentInfo) : base(communication, instrumentInfo)
        {
        }

        public async Task<IInstrumentConfigWithName> GetConfig(int timeOutMilliseconds, bool enableJsonExceptions)
        {
            // A failed read gives null from Read, which passes through here unchanged as the
            // interface result.
            return await Read<InstrumentConfig>("config", timeOutMilliseconds, enableJsonExceptions);
        }
    }
}
