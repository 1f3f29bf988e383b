/*
 * Instrument class for the v210 line; GetConfig reads "config" through the base Read and hands it
 * back as IInstrumentConfigWithName.
 */
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v210.Concretes;

namespace ApexZDriver.v210
{
    public class ApexZInstrument : ApexZInstrumentBase, IApexZInstrumentWithStandardConcretes
    {
        public ApexZInstrument(IApexZCommunication communication, AutoDiscoverResponse instrumentInfo) : base(communication, instrumentInfo)
        {
        }

        /// <summary>
        /// The await lets a Task&lt;InstrumentConfig&gt; come back as
        /// Task&lt;IInstrumentConfigWithName&gt;, which returning Read's task directly would not
        /// allow.
        /// </summary>
        public async Task<IInstrumentConfigWithName> GetConfig(int timeOutMilliseconds, bool enableJsonExceptions)
        {
            return await Read<InstrumentConfig>("config", timeOutMilliseconds, enableJsonExceptions);
        }
    }
}
