namespace QUADETOR.Lib
{
    /// <summary>
    /// Slouzi pro predavani tag hodnot mezi DoWork handlerem asynchronni operace a RunWorkerResult z BackgroundWorkeru.
    /// </summary>
    public class AsyncParams
    {
        /// <summary>
        /// tag1 to tag5 carry inputs and res1 to res5 carry results; which slot means what is
        /// agreed between each DoWork handler and its completion handler.
        /// </summary>
        public object tag1;//tag na ktery bude ukladan parametr pro asynchronni proceduru
        public object tag2;
        public object tag3;
        public object tag4;
        public object tag5;
        public object res1;//tag na ktery bude ulozen vysledek vypoctu z Complete_Work handleru 
        public object res2;
        public object res3;
        public object res4;
        public object res5;
        public int krok;
    }
}
