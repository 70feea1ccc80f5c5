using System;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Версия SMP Bootloader , вовращается как первый параметр при возварате с команды loader Mode CheckSum.
    /// При первом возврате команда быдет возвращать заодно контрольную сумму программы SMP Master
    /// </summary>
    public class SmpBootloaderVersion : QuadetorStructure
    {
        public Int32    BootloaderVersion;

        public SmpBootloaderVersion(ByteArray ba)
        {
            this.fromByteArray(ba);
        }

        public override ByteArray toByteArray()
        {
            return null;
        }

        public override void fromByteArray(ByteArray ba)
        {
          ba.counter = 0;
          this.BootloaderVersion = 0;
          // Only a 2-byte reply starting with 0x80 carries the version in its second byte; any
          // other reply leaves it 0.
          if((ba.bytes.Length == 2)&&(ba.bytes[0]==0x80))
          {
            this.BootloaderVersion = ba.bytes[1];
          }
        }

    }
}
