/*
 * Reads a bootloader reply: a two-byte reply whose first byte is 0x80 sets Chyba and takes the
 * second byte as KodChyby, while any other reply leaves Chyba false.
 */
using System;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Структура возвращает ответ о выполненых работ в bootloader
    /// </summary>
    public class SmpBootloaderData : QuadetorStructure
    {
        #region public property
        public Boolean Chyba;
        public int KodChyby;
        #endregion

        #region Konstruktory
        public SmpBootloaderData(ByteArray ba)
        {
            this.fromByteArray(ba);
        }
        #endregion

        public override ByteArray toByteArray()
        {
            return null;
        }

        public override void fromByteArray(ByteArray ba)
        {
          // Chyba is reset first. KodChyby is written only on error and otherwise keeps its
          // previous value.
          Chyba = false;
          ba.counter = 0;
          if((ba.bytes.Length == 2)&&(ba.bytes[0]==0x80))
          {
              Chyba = true;
              KodChyby = ba.bytes[1];
          }
        }
    }
}
