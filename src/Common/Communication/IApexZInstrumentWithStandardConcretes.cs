/*
 * Instruments whose GetConfig hands back the configuration as IInstrumentConfigWithName, as the
 * v210 and v220 classes do.
 */
using System.Threading.Tasks;

namespace ApexZDriver.Communication
{
    public interface IApexZInstrumentWithStandardConcretes : IApexZInstrumentBase
    {
        Task<IInstrumentConfigWithName> GetConfig(int timeOutMilliseconds, bool enableJsonExceptions);
    }
}
