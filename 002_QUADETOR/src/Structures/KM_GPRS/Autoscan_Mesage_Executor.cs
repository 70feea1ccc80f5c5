namespace QUADETOR.Structures.KM_GPRS
{
    /// <summary>
    /// Carries out the autoscan messages for the devices behind one GPRS unit.
    /// </summary>
    public class Autoscan_Mesage_Executor
    {
        public Autoscan_SMM_Data data;

        public Autoscan_Mesage_Executor(Autoscan_SMM_Data data)
        {
            this.data = data;
        }
    }
}
