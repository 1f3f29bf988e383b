// Connects to an Apex Z, prints its driver and firmware, saves its configuration to an .lscx file and reads that back.
//   over WebSocket:   dotnet run --project examples/ApexZExample -- IP PORT FILE.lscx
//   over serial port: dotnet run --project examples/ApexZExample -- SERIALPORT FILE.lscx
using System;
using System.IO;
using System.Threading.Tasks;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Instrument;
using ApexZDriver.Instrument.JsonInterfaces;

namespace ApexZExample
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var instrument = args.Length > 2
                ? await ApexFactory.Connect(new AutoDiscoverResponse { DeviceIp = args[0], Port = int.Parse(args[1]) })
                : await ApexFactory.Connect(args[0]);
            if (instrument == null)
            {
                Console.WriteLine("This library has no driver for the instrument's firmware");
                return;
            }

            Console.WriteLine($"Driver {instrument.GetType().Namespace}, firmware {instrument.InstrumentInfo.Firmware.Mean}");
            await instrument.Close(true, true, false);

            var path = await ConfigurationHelper.SaveConfigToFile(instrument.InstrumentInfo, args[args.Length - 1]);
            var config = ConfigurationHelper.GetInstrumentConfig(new FileInfo(path));
            Console.WriteLine($"Saved {path}: model {config.Validation.Model}, file version {config.Validation.Version}");
        }
    }
}
