/*
 * Root of the config classes, holding Validation and ValidationOld and, through ConcreteBase,
 * keeping JSON fields no subclass names.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Communication
{
    public class InstrumentConfigBase : ConcreteBase, IInstrumentConfigBase
    {
        public Validation Validation { get; set; }

        public Validation ValidationOld { get; set; }
    }
}
