/*
 * What every instrument exposes whatever its firmware: the discovery info it was built from and a
 * way to close its connection.
 */
using System.Threading.Tasks;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Communication
{
    public interface IApexZInstrumentBase
    {
        AutoDiscoverResponse InstrumentInfo { get; }

        Task Close(bool enableLocalMode, bool logout, bool enableJsonExceptions);
    }
}
