// Stand-in for RJCP.SerialPortStream, which no registry here serves: the members SerialJson calls,
// handed on to System.IO.Ports.SerialPort.
using System.IO.Ports;
using System.Text;

namespace RJCP.IO.Ports
{
    public class SerialPortStream : SerialPort
    {
        public SerialPortStream(string portName) : base(portName)
        {
            Encoding = Encoding.UTF8;
        }

        public void Flush()
        {
            BaseStream.Flush();
        }
    }
}
