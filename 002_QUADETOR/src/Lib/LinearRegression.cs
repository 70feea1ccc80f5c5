using System;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Weighted least-squares fit. The instance keeps the results of its last successful Regress
    /// call for the properties below.
    /// </summary>
    public class LinearRegression
    {
        /// <summary>
        /// Shared by the static Regress overloads and GetPoint. Each static fit overwrites its
        /// results.
        /// </summary>
        static public LinearRegression linReg;

        private double[,] V;
        public double[] C;
        public double[] SEC;
        private double RYSQ;
        private double SDV;
        private double FReg;
        private double[] Ycalc;
        private double[] DY;
       
        public static double[] Regress(double[] X, double[] Y, double[] W, int Order)
        /*
                Subroutine to perform a linear regression.
                    Y is the set of dependent variable data.
                    X is an array containing the values
                        of the independent variables.
                        If the dipendent variable X[I] then
                            X[Order,j] is an array containing the values
                                of these N variables.  Example: if

                                    Y=C0+C1 X1+C2 X2^2,  then X[0,j]=1, X[1,j]=X1[j]
                                    and X[2,j]=X2[j]^2.
                    M is the number of data points.
                    N is the number of parameters in the equation.
                    If the weights are all 1 then set W(K) to 1 (or less)
                        to avoid division by 0.
                        If W(K) is less than or equal to 0 K data point
                            is not used, but DY(K) and YCALC(K) will be
                            calculated.
                    Weights are used as in ORNL-4054 equations 10-13.
                    V is the variance matrix.  Diagonal elements are the
                        variances of the parameter estimates.
                    C contains the parameter estimates.
                    SEC contains the estimated standard deviations of
                        the parameter estimates.
                    RYSQ is the multiple correlation coefficient squared
                    SDV is the standard deviation
                    FReg is the Fisher F statistic
                    Ycalc contains the Y values calculated using the
                        parameter estimates
                    DY contains the differences Y - Ycalc
        */
            
        {
            double[] Wt = new double[Y.Length];
            // Row j holds x^j, so the model is C0 + C1 x + ... + COrder x^Order. For example, x =
            // 2 with Order 2 gives the column 1, 2, 4.
            double[,] X_t = new double[Order + 1, Y.Length];
            for (int i = 0; i < Y.Length; i++)
            {
                X_t[0, i] = 1;
                double vct = X[i];
                double curvct = vct;
                for (int j = 1; j <= Order; j++)
                {
                    X_t[j, i] = curvct; 
                    curvct *= vct;
                }
                // Wt is a copy of Y here. It is passed as the dependent values, and W is passed as
                // the weights.
                Wt[i] = Y[i];
            }
            if (linReg == null)
                linReg = new LinearRegression(); 
            // An empty result means there were too few points (M <= Order + 1) or the normal
            // matrix had no usable pivot.
            if (linReg.Regress(Wt, X_t, W))
                return linReg.C;
            else
                return new double[0];
        }

        /// <summary>
        /// Unit weights give an ordinary unweighted fit.
        /// </summary>
        public static double[] Regress(double[] X, double[] Y, int Order)
        {
            double[] Wt = new double[Y.Length];
            for (int i = 0; i < Wt.Length; i++)
                Wt[i] = 1;
            return Regress(X, Y, Wt, Order);
        }

        /// <summary>
        /// Evaluates the polynomial with the coefficients in linReg, so a static Regress must have
        /// run first.
        /// </summary>
        public static double GetPoint(double x)
        {
            double ret=0;
            for (int i = 0 ;i<linReg.C.Length ;i++)
                ret += (linReg.C[i] * Math.Pow(x,i));
            return ret;
        }

        public LinearRegression()
        {

        }

        public double FisherF
        {
            get { return FReg; }
        }
        public double CorrelationCoefficient
        {
            get { return RYSQ; }
        }
        public double StandardDeviation
        {
            get { return SDV; }
        }
        public double[] CalculatedValues
        {
            get { return Ycalc; }
        }
        public double[] Residuals
        {
            get { return DY; }
        }
        public double[] Coefficients
        {
            get { return C; }
        }
        public double[] CoefficientsStandardError
        {
            get { return SEC; }
        }
        public double[,] VarianceMatrix
        {
            get { return V; }
        }

        public bool Regress(double[] Y, double[,] X, double[] W)
        {
            int I, J, K,M,N,NF;
            M = Y.Length;
            // X must be laid out as [N, M], one column per data point, because N is derived from
            // its total length.
            N = X.Length / M;
            // Degrees of freedom. A fit needs at least N + 1 points, so a quadratic (N = 3) needs
            // 4.
            NF = M - N;
            Ycalc = new double[M];
            DY = new double[M];
            // Ycalc and DY are already replaced at this point, while V, C and SEC still hold the
            // previous fit.
            if (NF < 1) return false;
            V = new double[N, N];
            C = new double[N];
            SEC = new double[N];
            double[] A = new double[N];

            for (I = 0; I < N; I++)
                for (J = 0; J < N; J++)
                    V[I,J] = 0;
            // Builds the normal equations V = X W Xᵀ and A = X W Y. Points with zero weight add
            // nothing.
            for (I = 0; I < N; I++)
            {
                for (J = 0; J < N; J++)
                {
                    V[I, J] = 0;
                    for (K = 0; K < M; K++)
                        V[I, J] = V[I, J] + W[K] * X[I, K] * X[J, K];
                }
                A[I] = 0;
                for (K = 0; K < M; K++)
                        A[I] = A[I] + W[K] * X[I, K] * Y[K];
            }
            // Inverts in place, so from here V holds the inverse.
            if (!SymmetricMatrixInvert(V))
                return false;
            // Solves C = V⁻¹ A.
            for (I = 0; I < N; I++)
            {
                C[I] = 0;
                for (J = 0; J < N; J++)
                    C[I] = C[I] + V[I, J] * A[J];
            }
            double SYSQ = 0;
            double SDY2 = 0;
            double SYM = 0;
            double SWT = 0;
            for (I = 0; I < M; I++)
            {
                SYM += W[I]*Y[I];
                SWT += W[I];
            }
            // Weighted mean of Y. SWT must be nonzero.
            SYM = SYM / SWT;
            for (I = 0; I < M; I++)
            {
                Ycalc[I] = 0;
                for (J = 0; J < N; J++)
                    Ycalc[I] = Ycalc[I] + C[J] * X[J, I];
                // DY is fitted minus measured.
                DY[I] = Ycalc[I] - Y[I];
                SYSQ = SYSQ + W[I] * (Y[I] - SYM) * (Y[I] - SYM);
                SDY2 = SDY2 + W[I] * DY[I] * DY[I];
            }
            double SSQ = SDY2 / NF;
            // R² = 1 - residual/total sum of squares. If all Y are equal, SYSQ is 0 and the result
            // is NaN or -infinity.
            RYSQ = 1 - SDY2 / SYSQ;
            // For a near-perfect fit F is capped instead of dividing by almost zero. Example: RYSQ
            // 0.9, NF 10, N 3 gives 0.9/0.1*10/2 = 45.
            FReg = 9999999;
            if (RYSQ < 0.9999999)
                FReg = RYSQ / (1 - RYSQ) * NF / (N - 1);
            SDV = Math.Sqrt(SSQ);
            for (I = 0; I < N; I++)
            {
                for (J = 0; J < N; J++)
                    V[I,J] = V[I,J] * SSQ;
                SEC[I] = Math.Sqrt(V[I,I]);
            }
            return true;
        }

        /// <summary>
        /// In-place Gauss-Jordan inversion that pivots on diagonal elements. N[i] is 1 while row i
        /// is still unused as a pivot. Returns false when every remaining diagonal is zero.
        /// </summary>
        public bool SymmetricMatrixInvert(double[,] V)
        /*
                 subroutine to find inverse of symmetric matrix
        */
        {
            int le = (int)Math.Sqrt((double)V.Length);
            double[] A = new double[le];
            double[] B = new double[le];
            double[] N = new double[le];
            double SWAP;
            int K, I;
            int J = 0;
            for (; J < le; J++)
            {
                N[J] = 1;
            }
            K = 0;
            for (J = 0; J < le; J++)
            {
                double BIGEST = 0;
                for (I = 0; I < le; I++)
                {
                    // The pivot is the largest |diagonal| among rows not yet pivoted.
                    SWAP = Math.Abs(V[I, I]);
                    if (SWAP > BIGEST && N[I] != 0)
                    {
                        BIGEST = SWAP;
                        K = I;
                    }
                }
                if (BIGEST == 0)
                    /* no suitable pivot */
                    return false;
                N[K] = 0;
                A[K] = 1 / V[K, K];
                B[K] = 1;
                V[K, K] = 0;
                if (K != 0)
                    for (I = 0; I < K; I++)
                    {
                        B[I] = V[I, K];
                        if (N[I] == 0)
                            A[I] = V[I, K] * A[K];
                        else
                            /* allow for INH negative entries */
                            A[I] = -V[I, K] * A[K];
                        V[I, K] = 0;
                    }
                if (K + 1 < le)
                    for (I = K + 1; I < le; I++)
                    {
                        if (N[I] != 0)
                            B[I] = V[K, I];
                        else
                            B[I] = -V[K, I];
                        A[I] = -V[K, I] * A[K];
                        V[K, I] = 0;
                    }
                // Only the upper triangle (column >= row) is updated during elimination.
                for (I = 0; I < le; I++)
                    for (K = I; K < le; K++)
                        V[I, K] = V[I, K] + B[I] * A[K];
            }
            // Mirrors the upper triangle into the lower so the result is a full symmetric matrix.
            J = le;
            I = le - 1;
            K = 1;
            for (; K < le; K++)
            {
                J--;
                I--;
                for (int L = 0; L <= I; L++)
                    V[J, L] = V[L, J];
            }
            return true;
        }
        public double RunTest(double[] X)
        {
            int NPT = 1;
            int NPS = 0;
            int NNG = 0;
            if (X[0] > 0)
                NPS = 1;
            else
                NNG = 1;
            for (int I = 1; I < X.Length; I++)
            {
                if (X[I] > 0)
                    NPS++;
                else
                    NNG++;
                if (X[I] * X[I - 1] < 0)
                    NPT++;
            }
            int N = NPS + NNG;
            double E = 2.0 * NPS * NNG / N + 1;
            double V = (E - 1) * (E - 2) / (N - 1);
            return (NPT - E) / Math.Sqrt(V);
        }
    }
}
