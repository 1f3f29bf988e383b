/*
 * Instrument class for the v101 line that reads two things through the base Read: the
 * configuration with command "config" and the settings with "instrumentSettings". It does not
 * implement IApexZInstrumentWithStandardConcretes, so GetConfig returns the v101 InstrumentConfig
 * itself.
 */
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v101.Concretes;

namespace ApexZDriver.v101
{
    public class ApexZInstrument : ApexZInstrumentBase
    {
        public ApexZInstrument(IApexZCommunication communication, AutoDiscoverResponse instrumentInfo) : base(communication, instrumentInfo)
        {
        }

        public Task<InstrumentConfig> GetConfig(int timeOutMilliseconds, bool enableJsonExceptions)
        {
            // Yields null rather than throwing on most failures, as Read decides.
            return Read<InstrumentConfig>("config", timeOutMilliseconds, enableJsonExceptions);
        }

        public Task<InstrumentSettings> GetInstrumentSettings(int timeOutMilliseconds, bool enableJsonExceptions)
        {
            return Read<InstrumentSettings>("instrumentSettings", timeOutMilliseconds, enableJsonExceptions);
        }
    }
}
